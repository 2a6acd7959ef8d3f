/*
 * Displays the active camera feed on a RawImage and snapshots it. Each frame Update asks the
 * webcam service for the current texture. When it differs from the one shown, Update assigns it,
 * flips and rotates the transform to match the feed's orientation, and resizes it to cover the
 * parent. CopyTexture copies whatever texture is shown at that moment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{

    [RequireComponent(typeof(RawImage))]
    public class WebCamView : MonoBehaviour
    {

        protected void Update()
        {
            RawImage image = GetComponent<RawImage>();
            bool isFrontFacing;
            WebCamTexture currentTexture = Service<WebCamService>.I.GetActiveWebCamTexture(out isFrontFacing);

            if (currentTexture == null)
            {
                // No feed: the image is cleared and shown as solid black.
                image.texture = null;
                image.color = Color.black;
                return;
            }

            // Orientation and size are recomputed only when the texture changes, not on every
            // frame.
            if (image.texture == currentTexture)
            {
                // Already showing this texture.
                return;
            }

            Debug.Log(String.Format("WebCamView.Update: changing webcam texture to {0}, {1} x {2}, {3}, {4}",
                currentTexture.deviceName, currentTexture.width, currentTexture.height,
				currentTexture.videoVerticallyMirrored, currentTexture.videoRotationAngle));
            image.texture = currentTexture;
            image.color = Color.white;  // prevent image from being tinted

            bool vert = currentTexture.videoVerticallyMirrored;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
              // On iOS the vertical flip is applied whatever the reported mirroring.
              vert = true;
            }

            // Front-facing feeds are flipped horizontally; rotation follows the feed's reported
            // angle.
            transform.localScale = new Vector3(isFrontFacing ? -1 : 1, vert ? -1 : 1, 1);
            transform.localRotation = Quaternion.AngleAxis(currentTexture.videoRotationAngle, Vector3.back);
			
			
			Vector2 parent = transform.parent.GetComponent<RectTransform>().rect.size;
			
			float pAspect = parent.x / parent.y;
			float sAspect = (float) currentTexture.width / currentTexture.height;
			
			 // Fills the parent while keeping the feed's aspect; e.g. a 1080x1920 parent (0.5625)
			 // and a 1280x720 feed (1.78) take the first branch, giving about 3413x1920,
			 // overflowing sideways.
			 if (pAspect <= sAspect)
			{
			    GetComponent<RectTransform>().sizeDelta = new Vector2(parent.y * sAspect, parent.y);	
			}
			else 
			{
			    GetComponent<RectTransform>().sizeDelta = new Vector2(parent.x, parent.x / sAspect);	
			}
        }
		

        public Texture2D CopyTexture(out float videoRotationAngle)
        {			
            var src = GetComponent<RawImage>().texture as WebCamTexture;
            if (src == null)
            {
				videoRotationAngle = 0;
                // With no webcam texture on the image, Unity's shared black texture and an angle
                // of 0 are returned.
                return Texture2D.blackTexture;
            }
            // Each call creates a new RGB24 texture without mipmaps, filled with the feed's
            // current pixels.
            Texture2D dest = new Texture2D(src.width, src.height, TextureFormat.RGB24, false);
            dest.SetPixels32(src.GetPixels32());
            dest.Apply();
			videoRotationAngle = src.videoRotationAngle;
            return dest;
        }
    }  
	
}
