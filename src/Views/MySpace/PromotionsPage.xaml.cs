/*
 * A promotions screen that creates its own view model and binds to it before the XAML layout is
 * built.
 */
using DralaNor.ViewModels.MySpace;
using DralaNor.Views.Shared;

namespace DralaNor.Views.MySpace;

public partial class PromotionsPage : ELNELORContentPage
{
    PromotionsViewModel vm
    {
        get;
        set;
    }

    public PromotionsPage()
    {
        vm = new PromotionsViewModel();
        // The binding context is set before InitializeComponent, so bindings created from the XAML
        // find their source already in place.
        BindingContext = vm;

        InitializeComponent();

        Title = Translations.Translations.Promotions;
    }
}
