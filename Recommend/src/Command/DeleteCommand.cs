/*
 * Removes an app from the collection: Execute takes an AppItem control, reads its AppItemInfo data
 * context and hands it to CollectManager.Current.Remove.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Recommend.Data;
using Recommend.Core;
using Recommend.Items;
namespace Recommend.Command
{
    public class DeleteCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // The command is always enabled, and CanExecuteChanged is never raised here.
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            AppItem appitem = parameter as AppItem;
            // Any parameter that is not an AppItem leaves appitem null, so reading DataContext
            // throws.
            AppItemInfo info = appitem.DataContext as AppItemInfo ;
            CollectManager.Current.Remove(info);
        }
    }
}
