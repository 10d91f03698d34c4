#if ANDROID
using Android.Animation;
using Android.Views;
using Microsoft.Maui.Controls.Handlers.Compatibility;
using Microsoft.Maui.Handlers;

namespace DralaNor.Classes.Utils;

public class NoShadowAndroidButtonHandler : ButtonHandler
{
	public NoShadowAndroidButtonHandler()
	{
		// Clearing the StateListAnimator removes the pressed-state elevation animation, so buttons
		// draw without shadow.
		Mapper.AppendToMapping("RemoveShadowCustomisation",
			(handler, _) =>
			{
				((Android.Views.View)handler.PlatformView).StateListAnimator = null;
			}
		);
	}
}
#endif
