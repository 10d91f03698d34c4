using System;
using System.Timers;
using DralaNor.Classes.UI;
using DralaNor.Models;
using DeviceInfo = Microsoft.Maui.Devices.DeviceInfo;
using DralaNor.Utils;
using DralaNor.Views.MySpace;
using DralaNor.Views.Shared;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;

namespace DralaNor.Views.MySpace.Promotions;

public partial class PromotionDetailsPage : ELNELORContentPage
{
    public PromotionDetailsPage(Promotion p)
    {
        BindingContext = p;
        InitializeComponent();
            
        htmlDescription.HorizontalOptions = LayoutOptions.Fill;
        htmlDescription.VerticalOptions = LayoutOptions.StartAndExpand;

        // Gives the promotion a fresh HtmlWebViewSource each time the page is built, replacing any
        // earlier one.
        p.DescriptionHTML = new HtmlWebViewSource();
        p.DescriptionHTML.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");

        p.DescriptionHTML.Html = "<html><head><meta name='viewport' content='width=device-width; height=device-height; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/></head><body style=\"background-color: #FFFFFFFF; padding: 0 20px;\">" + Markdig.Markdown.ToHtml(p.Description) + "</body></html>";

        htmlDescription.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
        htmlDescription.Source = p.DescriptionHTML;
        // Converts pixels to device-independent units, e.g. 1080 px at density 3 gives a width of
        // 360.
        htmlDescription.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        htmlDescription.BindingContextChanged += (object sender, EventArgs args) =>
        {
            p.DescriptionHTML.BindingContext = p.DescriptionHTML.BindingContext;
        };
            
        // The navigation handler is attached only on iOS.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            htmlDescription.Navigating += HtmlDescription_Navigating;
        }
    }

    private void HtmlDescription_Navigating(object sender, WebNavigatingEventArgs e)
    {
        if (e.Url.StartsWith("file://"))
        {
            return;
        }

        Launcher.OpenAsync(new Uri(e.Url));
        // Cancelling keeps the web view on the description after the link is handed to the
        // launcher.
        e.Cancel = true;
    }

    async void GoBack(object sender, EventArgs e)
    {
        // Assumes this page was pushed modally.
        await Application.Current.MainPage.Navigation.PopModalAsync();
    }
}
