/*
 * Keeps a pile of cards as this object's children and works only on the last child, the top. It
 * puts a user photo on that card, fades its tooltips, and moves it to the bottom to swap the
 * cards. ResolveCards then enables only the top card's PhotoView, so call it after SwapCardOrder
 * if input should follow the new top card. Each property walks the hierarchy afresh, so nothing is
 * cached.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger
{
    // The stack of badge cards: its children, the last sibling on top.
    [RequireComponent(typeof(Canvas))]
    public class CardSelectView : MonoBehaviour
    {
        private Transform TopCard
        {
            // An empty stack gives index -1 and throws.
            get { return transform.GetChild(transform.childCount - 1); }
        }

        private PhotoView TopPhotoView
        {
            get { return TopCard.GetComponentInChildren<PhotoView>(); }
        }

        private RawImage TopUserPhoto
        {
            // Assumes the RawImage is the top PhotoView's first child.
            get { return TopPhotoView.transform.GetChild(0).GetComponent<RawImage>(); }
        }

        public bool IsEmpty
        {
            // Checks only the top card: the pile counts as empty while that card has no photo.
            get { return TopUserPhoto.texture == null; }
        }

        public void SetScreenCamera(Camera screenCamera)
        {
            GetComponent<Canvas>().worldCamera = screenCamera;
        }

        public void SetTopCardUserPhoto(Texture2D photo, float rotation)
        {
            var userPhoto = TopUserPhoto;
            userPhoto.texture = photo;
            // Turns the photo about Vector3.back, then recentres and rescales the PhotoView so a
            // new photo starts unmoved at scale 1.
            userPhoto.transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.back);
            TopPhotoView.transform.localPosition = Vector3.zero;
            TopPhotoView.transform.localScale = Vector3.one;
        }

        public void EnableTopCardEditting(EditOption option)
        {
            foreach (var tooltip in TopCardTooltips(option))
            {
                tooltip.Enable();
                tooltip.TriggerFadeIn();
            }
        }

        public void DisableTopCardEditting(EditOption option)
        {
            foreach (var tooltip in TopCardTooltips(option))
            {
                tooltip.FadeOutAndDisable();
            }
        }

        public void ShowTopCardPositionTooltip()
        {
            TopPhotoView.TurnOffOnDrag.TriggerFadeIn();
        }

        public void HideTopCardPositionTooltip()
        {
            TopPhotoView.TurnOffOnDrag.TriggerFadeOut();
        }

        public void SwapCardOrder()
        {
            // Moves the top card under the rest. With two cards this swaps them, and the card that
            // was below becomes the top.
            TopCard.SetAsFirstSibling();
        }

        public void ResolveCards()
        {
            foreach (var photoView in GetComponentsInChildren<PhotoView>())
            {
                photoView.enabled = photoView == TopPhotoView;
            }
        }

        // PhotoTooltip, NameTooltip, or all of the top card's tooltips
        private TooltipView[] TopCardTooltips(EditOption option)
        {
            // ALL takes every tooltip on the card, PositionTooltip included. Otherwise the
            // option's name must begin the tooltip's name, ignoring case.
            return TopCard.GetComponentsInChildren<TooltipView>()
                .Where(t => option == EditOption.ALL || t.name.StartsWith(option.ToString(), StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }
    }
}
