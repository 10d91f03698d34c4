/*
 * Code-behind for a XAML content view whose constructor only loads its compiled markup.
 */
using DralaNor.Translations;
using Microsoft.Maui.Controls.Xaml;

namespace DralaNor.Utils;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EmptyRequiredFields : ContentView
{
	public EmptyRequiredFields()
	{
        InitializeComponent();
    }

}
