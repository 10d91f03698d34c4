/*
 * Wraps one Setting for binding and exposes its title, toggle flag and type read-only; each read
 * goes to the wrapped object.
 */
using System;
using DralaNor.Models;
using Microsoft.Maui.Controls;

namespace DralaNor.ViewModels
{
    public class SettingsGroupItemViewModel : BaseViewModel
    {
        private Setting Setting;

        public string Title => Setting.Title;
        public bool IsToggle => Setting.IsToggle;
        public SettingIdentificator Type => Setting.Type;

        public SettingsGroupItemViewModel(Setting setting)
        {
            Setting = setting;
        }
    }
}
