/*
 * Lets a view model ask its view to close an open pop-up.
 */
namespace DralaNor.Utils
{
    internal interface IAlertByVM
    {
        void closePopUpView();
    }
}
