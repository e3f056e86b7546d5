namespace CalbeLia.Views
{
    /// <summary>
    /// Tablet sign-in page: the sign-in page's layout, bound to LoginTabletViewModel.
    /// </summary>
    public class LoginTabletView : LoginView
    {
    }
}
