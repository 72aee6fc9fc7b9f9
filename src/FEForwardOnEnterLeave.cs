/*
 * Receives OnEnter and OnLeave, and passes each message name to Forward along with a forwardTo
 * list of target objects.
 */
using UnityEngine;

public class FEForwardOnEnterLeave : MonoBehaviour
{
        public GameObject[] forwardTo;

        public void OnEnter()
        {
                Forward("OnEnter");
        }

        private void OnLeave()
        {
                Forward("OnLeave");
        }

        private void Forward(string message)
        {
        }
}
