/*
 * Stops a ParticleSystem held in an FSM object variable and clears its live particles, finishing
 * right away whether or not the system was found.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Tactile Fusion")]
    public class StopParticles : FsmStateAction
    {
        [ObjectType(typeof (ParticleSystem))]
        [RequiredField]
        [Title("Particle")]
        public FsmObject particleSystem;


        public override void Reset()
        {
            particleSystem = null;
        }

        public override void OnEnter()
        {
            var ps = particleSystem.Value as ParticleSystem;

            if (ps == null)
            {
                LogWarning("Missing Particle System!");
                Finish();
                return;
            }

            // Clear after Stop removes particles already emitted, so the effect vanishes at once
            // instead of dying out.
            ps.Stop();
            ps.Clear();
            Finish();
        }
    }
}
