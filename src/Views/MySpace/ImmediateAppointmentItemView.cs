/*
 * Renders one appointment item and, when its handler fires, opens the appointment's first attached
 * document as a PDF.
 */
using DralaNor.Models;
using DralaNor.Utils;
using DralaNor.ViewModels;
using DralaNor.Translations;

using DralaNor.Classes.UI.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Devices;

namespace DralaNor.Views.MySpace
{
	public partial class ImmediateAppointmentItemView : ContentView
	{
		public ImmediateAppointmentItemView()
		{
            InitializeComponent();
		}


        /// <summary>
        /// Expects BindingContext to be an Appointment with at least one AdditionalInfo entry;
        /// First() throws on an empty list.
        /// </summary>
        private async void getDocument(object sender, EventArgs e)
        {

            var appointment = (Appointment)BindingContext;

            var content = new StreamContent(new MemoryStream(Convert.FromBase64String(appointment.AdditionalInfo.First().B64Value)));

            using (var memoryStream = new System.IO.MemoryStream())
            {
                await content.CopyToAsync(memoryStream);

                // Slashes become underscores so the description can serve as a file name, e.g.
                // "Report 1/2" becomes "Report 1_2".
                DeviceUtils.openPDFByMemoryStrem(appointment.AdditionalInfo.First().Description.Replace('/', '_'), memoryStream);
            }



        }

    }
}
