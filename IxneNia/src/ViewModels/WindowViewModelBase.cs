namespace IxneNia.ViewModels
{
    /// <summary>
    /// Base of the view models of dialog windows.
    /// </summary>
    public class WindowViewModelBase : ViewModelBase
    {
    }
}
