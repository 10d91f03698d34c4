/*
 * Holds, as plain settable properties with no logic of their own, a section id, a cancelable flag,
 * appointment and reference ids, an unlock event handler and a navigation page.
 */
using System;
using DralaNor.Models;
using DralaNor.Views;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace DralaNor.Classes.UI;

public class LockScreenWithSelectedSectionPageData
   {
       public SectionIdentificator SectionId { get; set; }
       public bool IsCancelable { get; set; }
       public string AppointmentId { get; set; }
       public string ReferenceId { get; set; }
       public EventHandler<OnUnlockCallbackEventArgs> OnUnlockCallback { get; set; }
       public Microsoft.Maui.Controls.NavigationPage NavigationPage { get; set; }
   }
