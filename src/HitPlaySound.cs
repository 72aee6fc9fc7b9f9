using UnityEngine;
using SmoothMoves;

public class HitPlaySound : MonoBehaviour
{
  public GameObject sparksEffect;

  private void OnCollisionEnter(Collision collision)
  {
    // what happens when Steve collides with things in the world
    if (sparksEffect)
    {
      // Only the first contact point is used. Sparks spawn aligned to the surface normal.
      ContactPoint contact = collision.contacts[0];
      Quaternion rot = Quaternion.FromToRotation(Vector3.up, contact.normal);
      Vector3 pos = contact.point;
      Object.Instantiate(sparksEffect, pos, rot);
    }
  }
}
