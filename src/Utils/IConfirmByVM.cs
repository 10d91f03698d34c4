/*
 * Lets a view model open a confirm pop-up, close it, and trigger its accept or cancel action.
 */
namespace DralaNor.Utils
{
    internal interface IConfirmByVM
    {
        void openConfirmPopUp(string title, string msg, string accpet, string cancel);
        void closePopUpView();
        void acceptPopUpAction();
        void cancelPopUpAction();
    }
}
