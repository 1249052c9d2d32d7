using System;
using System.Windows.Documents;
using System.Windows.Markup;
using Recommend.Core;
using Recommend.Data;

namespace Recommend.Pages
{
    public partial class QuavaLixDianPing
    {
        /// <summary>
        /// Shows the loaded review in rickText: its Content is the XAML of one Paragraph. The
        /// review's softid is kept in the page's Tag.
        /// </summary>
        private void OnQuavaLixCommentLoaded(CallBackArgs<QuavaLixItemInfo> args)
        {
            if (args.Exception == null)
            {
                var paragraph = XamlReader.Load(args.Result.Content) as Paragraph;
                rickText.Blocks.Clear();
                rickText.Blocks.Add(paragraph);
                this.Tag = args.Result.Tag;
            }
            else
            {
                InformBar.ShowText(args.Exception.Message, TimeSpan.FromSeconds(3), EffectType.Base);
            }
        }
    }
}
