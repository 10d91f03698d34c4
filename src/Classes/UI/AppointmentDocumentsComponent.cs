/*
 * Hosts an empty vertical stack as its content and exposes a one-way Documents list property. A
 * call to OnOpenJustificationDocument is turned into this view's own OnDocumentClicked event,
 * carrying the clicked value as a string.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace DralaNor.Classes.UI;

public class AppointmentDocumentsComponentEventArgs : EventArgs
{
	public string value{ get; set; }
}

public class AppointmentDocumentsComponent : ContentView
{
	public event EventHandler<AppointmentDocumentsComponentEventArgs> OnDocumentClicked;

	/// <summary>
	/// The default is null, and DocumentsChanged runs on each change of the value.
	/// </summary>
	public static BindableProperty DocumentsProperty =
		BindableProperty.Create(
		  "Documents"
		, typeof(List<string>)
		, typeof(AppointmentDocumentsComponent)
		, null
		, BindingMode.OneWay
		, null
		, DocumentsChanged
		, null
		, null
		, null
	);

	protected StackLayout MainContainer;
	
	private static void DocumentsChanged(BindableObject bindable, object oldValue, object newValue)
	{

	}

	public AppointmentDocumentsComponent()
	{
		RenderDocuments();
	}

	private void RenderDocuments()
	{
		MainContainer = new StackLayout
		{
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			VerticalOptions = LayoutOptions.Fill,
			Padding = 0,
			Spacing = 15
		};
		
		Content = MainContainer;
	}

	public void OnOpenJustificationDocument(EventArgs e)
	{
        // With no subscribers the arguments are never cast, so an argument of the wrong type
        // passes without error.
        if (OnDocumentClicked != null)
		{
			// The argument must be a MultiLineButtonEventArgs whose value is a string or null;
			// otherwise the casts throw InvalidCastException.
			var ea = new AppointmentDocumentsComponentEventArgs
			{
				value = (string)((MultiLineButtonEventArgs)e).value
			};
			OnDocumentClicked(this, ea);
		}
	}

}
