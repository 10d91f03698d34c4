#if ANDROID
using DralaNor.Classes.Utils;
#endif

namespace DralaNor;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder.UseMauiApp<App>();
#if ANDROID
		// Buttons draw without the pressed-state shadow; image buttons survive a late disconnect.
		builder.ConfigureMauiHandlers(handlers =>
		{
			handlers.AddHandler<Button, NoShadowAndroidButtonHandler>();
			handlers.AddHandler<ImageButton, SafeImageButtonHandler>();
		});
#endif
		return builder.Build();
	}
}
