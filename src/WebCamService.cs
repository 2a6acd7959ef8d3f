/*
 * Keeps one back and one front camera from the device list, and a later device of the same facing
 * replaces an earlier one. Setting DoFront stops the other camera, plays the chosen one and asks
 * the native camera for continuous focus, exposure and white balance. GetActiveWebCamTexture hands
 * out the chosen camera only while it is playing.
 */
using UnityEngine;
using Trigger.Native;

namespace Trigger
{
    public class WebCamService : Service<WebCamService>
    {
        private WebCamTexture _backTexture;
        private WebCamTexture _frontTexture;
        private bool _doFront;

        protected override void InitService()
        {
            foreach (var device in WebCamTexture.devices)
            {
                if (device.isFrontFacing)
                {
                    _frontTexture = new WebCamTexture(device.name);
                }
                else
                {
                    _backTexture = new WebCamTexture(device.name);
                }
            }
        }

        public bool DoFront
        {
            get
            {
                return _doFront;
            }
            set
            {
                _doFront = value;
                (value ? _backTexture : _frontTexture)?.Stop();
                (value ? _frontTexture : _backTexture)?.Play();
                NativeCamera.SetContinuousAutoFocus();
                NativeCamera.SetContinuousAutoExposure();
                NativeCamera.SetContinuousAutoWhiteBalance();
            }
        }

        public WebCamTexture GetActiveWebCamTexture(out bool isFrontFacing)
        {
            isFrontFacing = _doFront;
            var texture = _doFront ? _frontTexture : _backTexture;
            // Null until DoFront has been set for that side, or when the device has no camera
            // facing that way.
            return texture != null && texture.isPlaying ? texture : null;
        }
    }
}
