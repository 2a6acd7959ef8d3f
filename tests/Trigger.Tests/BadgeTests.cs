using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Trigger.Tests
{
	// J12: the badge maker, and the views it rests on.
	public class BadgeTests
	{
		static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

		[Fact]
		public void ShutterPutsTheCameraFrameOnTheTopCard()
		{
			using (var scene = new Scene()) {
				scene.Type("send MobileApp AnimEvent_RequestPermissions", "wait 0");
				Assert.Equal("Back Camera", ((WebCamTexture)scene.App.CameraWebCamView.GetComponent<RawImage>().texture).deviceName);
				Assert.True(scene.App.CardStack.IsEmpty);
				scene.Type("send MobileApp ButtonEvent_BadgeTakePhoto", "send MobileApp ButtonEvent_CameraShutter");
				Assert.False(scene.App.CardStack.IsEmpty);
				var photo = Find<RawImage>("Card2UserPhoto");
				Assert.Equal((1280, 720), (photo.texture.width, photo.texture.height));
				Assert.Equal(Quaternion.AngleAxis(90, Vector3.back), photo.transform.localRotation);
				scene.Type("send MobileApp ButtonEvent_BadgeScroll", "send MobileApp AnimEvent_SwapCardOrder", "send MobileApp AnimEvent_FinishedSwappingCards",
					"send MobileApp ButtonEvent_StartEdittingPhoto", "send MobileApp ButtonEvent_ConfirmCardTemplate", "send MobileApp ButtonEvent_BackToSelectCard",
					"send MobileApp ButtonEvent_StopEdittingPhoto", "send MobileApp ButtonEvent_DoShare");
				foreach (var trigger in new[] { "DoCamera", "DoPositionPhoto", "DoBack", "DoCardSwap", "DoEditPhoto", "DoConfirmCard", "DoBackToSelectCard", "StopEditPhoto", "DoShare" }) {
					Assert.True(scene.Animator.GetBool(trigger), trigger);
				}
				Assert.True(scene.App.CardStack.IsEmpty);
				Assert.False(Find<PhotoView>("Card2Photo").enabled);
				scene.Type("send Card2Photo OnPointerDown 0 10 10");
				Assert.Contains("Card2Photo takes no input", scene.Output);
			}
		}

		[Fact]
		public void PhotoMovesAndScalesInsideItsCard()
		{
			using (var scene = new Scene()) {
				var photoView = Find<PhotoView>("Card2Photo");
				var photo = photoView.transform;
				scene.Type("send Card2Photo OnPointerDown 0 100 100", "send Card2Photo OnBeginDrag 0 100 100", "send Card2Photo OnDrag 0 150 100 50 0");
				Assert.Equal(Vector3.zero, photo.localPosition);
				scene.Type("send Card2Photo OnPointerDown 1 300 100", "send Card2Photo OnEndDrag 0 150 100", "send Card2Photo OnDrag 1 150 100");
				Assert.Equal(Vector3.one, photo.localScale);
				scene.Type("send Card2Photo OnDrag 1 700 100");
				Assert.Equal(1 + 550 / new Vector2(600, 900).magnitude, photo.localScale.x, 4);
				scene.Type("send Card2Photo OnEndDrag 1 700 100", "send Card2Photo OnPointerUp 1 700 100", "send Card2Photo OnBeginDrag 0 100 100",
					"send Card2Photo OnDrag 0 600 -600 500 -700", "wait 0.6");
				Assert.Equal(300 * (photo.localScale.x - 1), photo.localPosition.x, 3);
				Assert.Equal(-450 * (photo.localScale.y - 1), photo.localPosition.y, 3);
				Assert.Equal(0, photoView.TurnOffOnDrag.CanvasGroup.alpha);
			}
		}

		[Fact]
		public void TooltipFadesAndIgnoresFadeInWhileDisabled()
		{
			using (var scene = new Scene()) {
				var tooltip = Find<TooltipView>("NameTooltip");
				tooltip.FadeOutAndDisable();
				tooltip.TriggerFadeIn();
				scene.Type("wait 0.6");
				Assert.Equal(0, tooltip.CanvasGroup.alpha);
				tooltip.Enable();
				tooltip.TriggerFadeIn();
				scene.Type("wait 0.2");
				Assert.InRange(tooltip.CanvasGroup.alpha, 0.2f, 0.8f);
				tooltip.TriggerFadeOut();
				scene.Type("wait 0.6");
				Assert.Equal(0, tooltip.CanvasGroup.alpha);
				tooltip.TriggerFadeIn();
				scene.Type("wait 0.6");
				Assert.Equal(1, tooltip.CanvasGroup.alpha);
			}
		}

		[Fact]
		public void WebCamViewMirrorsTheFrontCameraAndFillsItsParent()
		{
			using (var scene = new Scene()) {
				var view = scene.App.CameraWebCamView;
				Assert.Equal(Color.black, view.GetComponent<RawImage>().color);
				float rotation;
				Assert.Equal(4, view.CopyTexture(out rotation).width);
				scene.Type("send MobileApp AnimEvent_RequestPermissions", "wait 0");
				Assert.Equal(Vector3.one, view.transform.localScale);
				Assert.Equal(new Vector2(1920 * 1280 / 720f, 1920), view.GetComponent<RectTransform>().sizeDelta);
				scene.Type("send MobileApp ButtonEvent_CameraFlip", "wait 0");
				Assert.Equal(new Vector3(-1, 1, 1), view.transform.localScale);
				Assert.Equal(Quaternion.AngleAxis(90, Vector3.back), view.transform.localRotation);
				Assert.Equal(1280, view.CopyTexture(out rotation).width);
				Assert.Equal(90, rotation);
			}
		}

		[Fact]
		public void FlipOnADeviceWithOnlyABackCameraShowsBlack()
		{
			var devices = WebCamTexture.devices;
			WebCamTexture.devices = new[] { devices[0] };
			try {
				using (var scene = new Scene()) {
					var image = scene.App.CameraWebCamView.GetComponent<RawImage>();
					scene.Type("send MobileApp AnimEvent_RequestPermissions", "wait 0");
					Assert.Equal(Color.white, image.color);
					scene.Type("send MobileApp ButtonEvent_CameraFlip", "wait 0");
					Assert.Null(image.texture);
					Assert.Equal(Color.black, image.color);
				}
			} finally {
				WebCamTexture.devices = devices;
			}
		}

		[Fact]
		public void CardStackSwapsOrderAndEditsOnlyTheTopCard()
		{
			using (var scene = new Scene()) {
				var stack = scene.App.CardStack;
				stack.DisableTopCardEditting(EditOption.PHOTO);
				scene.Type("wait 0.6");
				var alphas = stack.transform.GetChild(1).GetComponentsInChildren<TooltipView>().Select(t => (t.name, t.CanvasGroup.alpha));
				Assert.Equal(new[] { ("PhotoTooltip", 0f), ("NameTooltip", 1f), ("PositionTooltip", 1f) }, alphas);
				stack.SwapCardOrder();
				stack.ResolveCards();
				Assert.Equal("Card1", stack.transform.GetChild(1).name);
				Assert.True(Find<PhotoView>("Card1Photo").enabled);
				Assert.False(Find<PhotoView>("Card2Photo").enabled);
				stack.DisableTopCardEditting(EditOption.ALL);
				scene.Type("wait 0.6");
				Assert.All(stack.transform.GetChild(1).GetComponentsInChildren<CanvasGroup>(), group => Assert.Equal(0, group.alpha));
				stack.SwapCardOrder();
				Assert.Equal("Card2", stack.transform.GetChild(1).name);
			}
		}
	}
}
