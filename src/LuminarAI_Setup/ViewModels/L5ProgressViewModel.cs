/*
 * Progress-page view model that, each time the page is shown, extracts an embedded onboarding
 * video to the temp folder and exposes its URI before the base navigation logic runs.
 */
using System;
using System.IO;
using Installer.Helpers;
using Installer.Models;
using Installer.ViewModels;

namespace LuminarAI_Setup.ViewModels
{
    public class L5ProgressViewModel : ProgressViewModel
    {
        private Uri _uriVideo;

        public Uri OnboardingVideo => _uriVideo;

        private readonly string videoFileName = "video.mp4";

        public L5ProgressViewModel(InstallerModel model) : base(model) { }

        public override void OnNavigateTo()
        {
            InitVideo();
            base.OnNavigateTo();
        }

        private void InitVideo()
        {

            string videoPath = Path.Combine(ApplicationHelper.Data.TempFolderPath, videoFileName);
            _uriVideo = new Uri(videoPath);

            // Any earlier copy is deleted and the resource bytes are written again on every
            // navigation. The URI is set before the file exists.
            if (File.Exists(videoPath))
            {
                File.Delete(videoPath);
            }

           
            File.WriteAllBytes(videoPath, Resources.screencastwin);
        }
    }
}
