/*
 * Item view bound to a Promotion. ShowDetails casts BindingContext to Promotion and pushes a
 * PromotionDetailsPage for it modally on the main page.
 */
#region Dependencies

using System;
using DralaNor.Models;
using DralaNor.Views.MySpace.Promotions;
using Microsoft.Maui.Controls;

#endregion Dependencies

namespace DralaNor.Views
{
	public partial class PromotionItemView: ContentView
	{
		public PromotionItemView()
		{
			InitializeComponent();
		}

		private async void ShowDetails(object sender, EventArgs e)
		{
			Promotion promotion = (Promotion)BindingContext;
			await Application.Current.MainPage.Navigation.PushModalAsync(new PromotionDetailsPage(promotion));
		}
	}
}
