/*
 * Saves a PNG screenshot under the user's Pictures folder with the given file name, optionally
 * appending a number to step past existing files.
 */
using System;
using System.IO;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.Application)]
    [Tooltip("Saves a Screenshot to the users MyPictures folder. TIP: Can be useful for automated testing and debugging.")]
    public class TakeScreenshot : FsmStateAction
    {
        [RequiredField]
        public FsmString filename;
        public bool autoNumber;

        int screenshotCount;

        public override void Reset()
        {
            filename = "";
            autoNumber = false;
        }

        public override void OnEnter()
        {
            if (string.IsNullOrEmpty(filename.Value))
            {
                return;
            }

            var picPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "/";
            var fullName = picPath + filename.Value + ".png";

            // The counter lives on the action and is never reset, so each search resumes from the
            // last number; e.g. with shot.png present the first pick is shot1.png, and a later
            // entry that finds shot.png again jumps to shot2.png without checking shot1.png.
            if (autoNumber)
            {
                while (File.Exists(fullName))
                {
                    screenshotCount++;
                    fullName = picPath + filename.Value + screenshotCount + ".png";
                }
            }

            Application.CaptureScreenshot(fullName);

            Finish();
        }
    }
}
