/*
 * A per-scene settings component. FECommonBackground.OnEnable looks it up to pick the initial
 * stripe visibility, and StripeVisibility reads or writes that visibility on the shared
 * background.
 */
using UnityEngine;

public class FECommonBackgroundSettings : MonoBehaviour
{
        public bool stripesVisibleStart = true;
        public bool stripesVisibleEnd;

        private FECommonBackground commonBackground;

        private FECommonBackground CommonBackground
        {
                get
                {
                        if (commonBackground == null)
                        {
                          // Resources.FindObjectsOfTypeAll also returns inactive objects; the
                          // first result is cached, and the search repeats on each access until
                          // one is found.
                          Object[] tmp = Resources.FindObjectsOfTypeAll(typeof(FECommonBackground));
                          if (tmp.Length > 0)
                          {
                                commonBackground = tmp[0] as FECommonBackground;
                          }
                        }

                        return commonBackground;
                }
        }

        public bool StripeVisibility
        {
                get
                {
                        if (CommonBackground)
                        {
                                return CommonBackground.stripesVisible;
                        }

                        // Reports false while no background exists.
                        return false;
                }
                set
                {
                        CommonBackground.stripesVisible = value;
                }
        }

        private void OnEnable()
        {
                if (CommonBackground)
                {
                }
        }

        private void OnDisable()
        {
                if (CommonBackground)
                {
                }
        }
}
