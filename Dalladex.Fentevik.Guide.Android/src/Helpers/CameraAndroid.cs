/*
 * Starts the system camera or a gallery image picker from the current activity. Both use request
 * code 1, so that activity's result handler cannot tell them apart by code alone. Failures to
 * launch are logged and not rethrown.
 */
using System;
using Android.Content;
using Android.Provider;
using Dalladex.Fentevik.Guide.PCL.Helpers.Extensions;
using Dalladex.Fentevik.Guide.PCL.Interfaces;
using Dalladex.Fentevik.Guide.PCL.LocalizedResources;
[assembly: Xamarin.Forms.Dependency(typeof(Dalladex.Fentevik.Guide.Android.Helpers.CameraAndroid))]

namespace Dalladex.Fentevik.Guide.Android.Helpers
{
    public class CameraAndroid : ICameraInterface
    {
        public void BringUpCamera()
        {
            try
            {
                var intent = new Intent(MediaStore.ActionImageCapture);
                Xamarin.Essentials.Platform.CurrentActivity.StartActivityForResult(intent, 1);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public void BringUpPhotoGallery()
        {
            try
            {
                var intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                Xamarin.Essentials.Platform.CurrentActivity.StartActivityForResult(Intent.CreateChooser(intent, strings.SelectPhoto), 1);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
    }
}
