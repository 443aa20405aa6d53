/*
 * Switches between three groups of on-screen hints: Vive, Xbox and keyboard. At start it picks a
 * group from the VR state and the stored InputMethod. In VR, values below 3 give Vive hints and
 * the rest give Xbox hints; outside VR, keyboard hints are shown if any exist. Each Enable method
 * turns one group on and the other two off, and skips null or empty arrays. GameMenu calls
 * EnableXboxHints and EnableViveHints when the input method changes in VR.
 */
using UnityEngine;
using UnityEngine.VR;

namespace RoadKillerZ
{
    public class NavigationHints : MonoBehaviour
    {
        // Indexes into viveHints; 0 to 2 are the hints shown at start.
        public enum ViveHand
        {
            /// <summary>
            /// Together with Steering and Weapon, these values cover slots 3 to 7 once each.
            /// </summary>
            LeftHandStationary = 3,
            RightHandStationary = 5
        }

        public enum Steering
        {
            RightHandScroll = 7
        }

        public enum Weapon
        {
            TriggerOnly = 4,
            LeftPad = 6
        }

        public Transform[] viveHints;
        public Transform[] xboxHints;
        public Transform[] kbdHints;

        // Use this for initialization
        void Start()
        {
            if (VRSettings.enabled)
            {
                if (PlayerPrefs.GetInt("InputMethod") < 3) //0, 1, 2 are keyboard, mouse, vive
                {
                    // With more than five Vive hints, only slots 0 to 2 are shown at start and the
                    // rest stay off. With fewer, every Vive hint is shown.
                    if (viveHints.Length > 5)
                    {
                        ShowViveHint(0, 3, -1);
                    }
                    else
                    {
                        EnableViveHints();
                    }
                }
                else
                {
                    EnableXboxHints();
                }
            }
            else
            {
                // With no keyboard hints nothing is changed, so every hint keeps the active state
                // set in the scene.
                if (kbdHints.Length > 0)
                    EnableKeyboardHints();
            }
        }

        public void EnableXboxHints()
        {
            if (viveHints != null && viveHints.Length > 0)
            {
                foreach (Transform hint in viveHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }

            if (xboxHints != null && xboxHints.Length > 0)
            {
                foreach (Transform hint in xboxHints)
                {
                    hint.gameObject.SetActive(true);
                }
            }

            if (kbdHints != null && kbdHints.Length > 0)
            {
                foreach (Transform hint in kbdHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }
        }
        public void EnableViveHints()
        {
            if (viveHints != null && viveHints.Length > 0)
            {
                foreach (Transform hint in viveHints)
                {
                    hint.gameObject.SetActive(true);
                }
            }

            if (xboxHints != null && xboxHints.Length > 0)
            {
                foreach (Transform hint in xboxHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }

            if (kbdHints != null && kbdHints.Length > 0)
            {
                foreach (Transform hint in kbdHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Used by ShowViveHint to clear every group before it shows a range.
        /// </summary>
        public void DisableHints()
        {
            if (viveHints != null && viveHints.Length > 0)
            {
                foreach (Transform hint in viveHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }

            if (xboxHints != null && xboxHints.Length > 0)
            {
                foreach (Transform hint in xboxHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }

            if (kbdHints != null && kbdHints.Length > 0)
            {
                foreach (Transform hint in kbdHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }
        }

        public void EnableKeyboardHints()
        {
            if (kbdHints != null && kbdHints.Length > 0)
            {
                foreach (Transform hint in kbdHints)
                {
                    hint.gameObject.SetActive(true);
                }
            }

            if (viveHints != null && viveHints.Length > 0)
            {
                foreach (Transform hint in viveHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }

            if (xboxHints != null && xboxHints.Length > 0)
            {
                foreach (Transform hint in xboxHints)
                {
                    hint.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Enables viveHints from StartIndex up to EndIndex, excluding EndIndex, and skips the
        /// Exception index; pass -1 to skip none. For example, (0, 3, -1) shows 0, 1 and 2, and (3,
        /// 6, 4) shows 3 and 5. EndIndex must not exceed viveHints.Length.
        /// </summary>
        public void ShowViveHint(int StartIndex, int EndIndex, int Exception)
        {
            DisableHints();

            for (int i = StartIndex; i < EndIndex; i++)
            {
                if (i != Exception)
                {
                    viveHints[i].gameObject.SetActive(true);
                }
            }
        }
    }
}
