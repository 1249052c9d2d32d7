using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Recommend.Core;

namespace Recommend
{
    public partial class App : Application
    {
        /// <summary>
        /// 应用程序的根框架
        /// </summary>
        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// 背景图片管理器
        /// </summary>
        public static BackgroudManger BackgroudManger { get; private set; }

        /// <summary>
        /// Creates the root frame and shows it; the phone then navigates it to the manifest's first
        /// page.
        /// </summary>
        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
            CustomNavigateService.StartService(RootFrame);
            BackgroudManger = new BackgroudManger(RootFrame);
            BackgroudManger.InitBackgroud();
            // A failed download raises only RequestError, so its message is shown here.
            AppInfoManager.RequestError += AppInfoManager_RequestError;
        }

        private void AppInfoManager_RequestError(object sender, RequestErrorEventArgs e)
        {
            InformBar.ShowText(e.Message, TimeSpan.FromSeconds(3), EffectType.Base);
        }
    }
}
