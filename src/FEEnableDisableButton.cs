/*
 * Dims or restores a button by replacing only the alpha of every TDQuad and CCText under it, which
 * were gathered at Start.
 */
using UnityEngine;

public class FEEnableDisableButton : MonoBehaviour
{
        private TDQuad[] quads;
        private CCText[] texts;

        private bool buttonEnabled = true;

        public float disabledAlpha = 0.5f;

        public float enabledAlpha = 1;

        public bool ButtonEnabled
        {
                get
                {
                        return buttonEnabled;
                }
                set
                {
                        if (value != buttonEnabled) // Don't set state when it should remain the same.
                        {
                                buttonEnabled = value;

                                float alpha = buttonEnabled ? enabledAlpha : disabledAlpha;

                                // Both arrays stay null until Start; a change before then updates
                                // the flag only.
                                if (quads != null)
                                {
                                        foreach (TDQuad q in quads)
                                        {
                                                q.Color = UtilsColor.ReplaceAlpha(q.Color, alpha);
                                        }
                                }

                                if (texts != null)
                                {
                                        foreach (CCText c in texts)
                                        {
                                                c.Color = UtilsColor.ReplaceAlpha(c.Color, alpha);
                                        }
                                }
                        }
                }
        }

        void Start()
        {
                quads = GetComponentsInChildren<TDQuad>();
                texts = GetComponentsInChildren<CCText>();

                // this will ensure its set correctly on start up

                buttonEnabled = !buttonEnabled;
                // Flipping the field first makes the setter see a change, so the alpha is applied
                // for the current state. Example: true becomes false in the field, then the setter
                // gets true and applies enabledAlpha.
                ButtonEnabled = !buttonEnabled;
        }
}
