/*
 * Each call to Execute builds a navigation message aimed at the search page inside the Recommend
 * assembly and passes it to the navigation service returned by CustomNavigateService.Current.
 */
using System;
using System.Windows.Input;

namespace Recommend.Command
{
    public class SeachCommand : ICommand
    {

        /// <summary>
        /// Returns true unconditionally, so controls bound to this command stay enabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            System.Windows.Navigation.NavigationMessage message
              = new System.Windows.Navigation.NavigationMessage();

            message.TargetUri
              = new Uri("/Recommend;component/Pages/SeachPage.xaml", UriKind.Relative);
            System.Windows.Navigation.CustomNavigateService.Current.Navigate(message);
        }
    }
}
