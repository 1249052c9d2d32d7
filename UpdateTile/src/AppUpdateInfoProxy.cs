/*
 * Fetches the latest app count from an update service, compares it with the count stored under
 * "num" in application settings, and, when the caller asked for it and the gain is between 1 and
 * 98, draws that number onto a 173-pixel image and sets it as a live tile's back image.
 * BeginGetUpdate starts the asynchronous request, and ResponseCallback handles the answer when it
 * arrives. BackgroundUpdateTile then moves to the UI thread, where CreatImage builds a TileBackUI,
 * CutUI saves a snapshot of it to isolated storage, and UpDateTile points the tile at that file.
 * Completed marks the end of the work, but when no network is available BeginGetUpdate returns
 * without invoking it.
 */
using System.Linq;
using System.Net;
using System.IO;
using Microsoft.Phone.Net.NetworkInformation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO.IsolatedStorage;
using System;
using System.Windows;
using UpdateTile;
namespace UpdateTile
{
    /// <summary>
    /// 网络请求负责类
    /// </summary>
    public class RequestState
    {
        // This class stores the State of the request. 
        public HttpWebRequest AsyncRequest { get; set; }
        public HttpWebResponse AsyncResponse { get; set; }
    }
    /// <summary>
    /// 获取更新
    /// </summary>
    public class AppUpdateInfoProxy
    {
      
        const string RequestUri = "http://www.updates.example/app/getupdate.php";
        public WriteableBitmap BitMap { get; set; }
        //异步请求完成时发生
        public Action Completed { get; set; }

        /// <summary>
        /// Application settings holding the last recorded count under "num"; it is assigned in the
        /// callback rather than at construction.
        /// </summary>
        IsolatedStorageSettings numSettings;   
        /// <summary>
        /// Copied from BeginGetUpdate so that the callback, which runs later, knows whether to draw
        /// the tile.
        /// </summary>
        bool _isSave = false;//是否保存
        public void BeginGetUpdate(bool isSave)
        {
           
            _isSave = isSave;//保存最新app数
            if (!DeviceNetworkInformation.IsNetworkAvailable)//判断当前是否存在网络    
            {
                return;
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(RequestUri));
            RequestState myRequestState = new RequestState();
            myRequestState.AsyncRequest = request;
            // The request state carries the request into ResponseCallback, which needs it to call
            // EndGetResponse.
            request.BeginGetResponse(new AsyncCallback(ResponseCallback), myRequestState);
        }

        public void ResponseCallback(IAsyncResult asyncResult)
        {
            // Any failure (no answer, an error status, a malformed answer, no stored count) skips
            // the tile and just raises Completed.
            try
            {
            RequestState requestState = (RequestState)asyncResult.AsyncState;
            HttpWebRequest myRequest = requestState.AsyncRequest;
            requestState.AsyncResponse = (HttpWebResponse)myRequest.EndGetResponse(asyncResult);
            numSettings = IsolatedStorageSettings.ApplicationSettings;
            using (Stream streamResponse = requestState.AsyncResponse.GetResponseStream())
            {
                XElement xmlRoot = XElement.Load(streamResponse);
           
                  // The answer must be XML whose root has an appUpdateCount child holding an
                  // integer.
                  int LatestNum= int.Parse(xmlRoot.Element("appUpdateCount").Value);
               
                  // Requires "num" to have been stored already, since the settings indexer throws
                  // for a missing key.
                  int num = int.Parse(numSettings["num"].ToString());
                 
                     // The stored count is not changed here, so the difference keeps growing until
                     // OnlyGetNum rewrites "num".
                     int updateNum = LatestNum - num;//计算目前新增app数
                  
               
                    // Only a gain of 1 to 98 is drawn: with 120 stored and 125 returned the tile
                    // shows 5, while a difference of 0, a drop, or a gain of 99 or more only
                    // raises Completed.
                    if (updateNum > 0&&updateNum<99)
                    {
                        if (_isSave)
                        {
                            BackgroundUpdateTile(updateNum);
                        }
                        else
                        {
                            Completed();
                        }
                    }
                    else
                    {
                        Completed();
                    }

                }
            }
            catch
            {
                Completed();
            }
        }
        /// <summary>
        /// 生成图片
        /// </summary>
        /// <param name="count"></param>
        public void BackgroundUpdateTile(int count)
        {

            // CreatImage creates and renders a UserControl, which has to happen on the UI thread,
            // while this method is reached from the response callback.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // UpDateTile is passed as the callback so that it runs only after CutUI has
                // written the image file.
                CreatImage(count, UpDateTile);
            });

        }

        void UpDateTile()
        {
            // Points at the same isolated-storage file that CutUI writes; the shell reads tile
            // images through the isostore scheme from the Shared/ShellContent folder.
            string strImage = "IsoStore:/Shared/ShellContent/TileImage.jpg";


          
               

                
                    // Picks the first active tile whose navigation URI contains AppMainPage. If
                    // there is no such tile, the image is still saved but no tile changes.
                    ShellTile TileToFind =
                    ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("AppMainPage"));//找到要升级的格子

                    if (TileToFind != null)
                    {

                        // Only the back image is set, so the tile's other properties keep their
                        // current values.
                        StandardTileData NewTileData = new StandardTileData
                        {
                            BackBackgroundImage = new Uri(strImage, UriKind.RelativeOrAbsolute)
                            
                        };
                        TileToFind.Update(NewTileData);
                    }

                    if (Completed != null)
                    {
                        Completed();

                    }
               
           
        }   
 
        string fileName = "Shared/ShellContent/TileImage.jpg";
        public void CreatImage(int count, Action callBack)
        {
            TileBackUI SUI = new TileBackUI();
            SUI.UpDate();
            SUI.Count = count;
            SUI.UpdateLayout();
            // The handler is attached after setting Count has already started the timer. This
            // still works because TileBackUI raises Completed through the dispatcher, and this
            // method itself runs on the UI thread through BackgroundUpdateTile, so that raise
            // cannot run until this method returns.
            SUI.Completed += () =>
            {
                CutUI(SUI);
                if (callBack != null)
                {
                    callBack();
                }
            };
        }

        void CutUI(UIElement ui)
        {
            // Snapshots the control's current rendering; the null argument means no extra
            // transform is applied.
            WriteableBitmap bitmap = new WriteableBitmap(ui, null);
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream myFileStream = myIsolatedStorage.CreateFile(fileName))
                {
 
                        // Encodes the image at 173 by 173 pixels, the size TileBackUI is laid out
                        // to, at quality 100.
                        bitmap.SaveJpeg(myFileStream, 173, 173, 0, 100);
 
                }
            }
        }
      
 
    }



}
