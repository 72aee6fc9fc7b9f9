/*
 * Each LateUpdate, moves this object to copyFrom's world position, leaving rotation and scale
 * unchanged.
 */
using UnityEngine;

public class FECopyTransform : MonoBehaviour {

        public Transform copyFrom;

        void LateUpdate()
        {
                if (transform != null)
                {
                        transform.position = copyFrom.position;
                }

        }
}
