/*
 * Fetches the latest app count from the same update service and records it under "num" in
 * application settings. It reports the gain since the previously recorded value through
 * UpdateCompleted as a string. GetNum starts the request, and ResponseCallback parses the count,
 * stores it and raises the callback. On the first run, with nothing stored, it records the count
 * and reports "0". The "num" value written here is the one AppUpdateInfoProxy subtracts from.
 */
using System.Linq;
using System.Net;
using System.IO;
using Microsoft.Phone.Net.NetworkInformation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Windows.Controls;
using System.IO.IsolatedStorage;
using System;
using System.Windows;
namespace UpdateTile
{
  public   class OnlyGetNum
    {
  
        /// <summary>
        /// Invoked directly from ResponseCallback with no dispatching, so it runs on whatever
        /// thread delivers the response.
        /// </summary>
        public Action<string> UpdateCompleted;//最新app数
       
        IsolatedStorageSettings numSettings;
      
        public class RequestState
        {
            // This class stores the State of the request. 
            public HttpWebRequest AsyncRequest { get; set; }
            public HttpWebResponse AsyncResponse { get; set; }
        }
        /// <summary>
        /// Set from the parsed response before the stored value is compared or updated.
        /// </summary>
        public int Num { get; set; }//更新数量
        
        public void GetNum()
        {
            // Without a network nothing is requested, so UpdateCompleted is never invoked for that
            // call.
            if (DeviceNetworkInformation.IsNetworkAvailable)//判断当前是否存在网络      
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri("http://www.updates.example/app/getupdate.php"));
                RequestState myRequestState = new RequestState();
                myRequestState.AsyncRequest = request;
                request.BeginGetResponse(new AsyncCallback(ResponseCallback), myRequestState);
            }
        }
        /// <summary>
        /// 请求回调
        /// </summary>
        public void ResponseCallback(IAsyncResult asyncResult)
        {
            // Any failure (network, missing element, unparsable number) is swallowed, leaving the
            // stored count unchanged and UpdateCompleted uninvoked.
            try
            {
                RequestState requestState = (RequestState)asyncResult.AsyncState;
                HttpWebRequest myRequest = requestState.AsyncRequest;
                requestState.AsyncResponse = (HttpWebResponse)myRequest.EndGetResponse(asyncResult);
                numSettings = IsolatedStorageSettings.ApplicationSettings;
                using (Stream streamResponse = requestState.AsyncResponse.GetResponseStream())
                {
                    XElement xmlRoot = XElement.Load(streamResponse);
                    Num = int.Parse(xmlRoot.Element("appUpdateCount").Value);

                    if (numSettings.Contains("num"))
                    {
                        // For example, with 100 stored and 107 returned, "7" is reported and 107
                        // is stored. A lower server count gives a negative string such as "-5".
                        int num = Num - int.Parse(numSettings["num"].ToString());
                        numSettings["num"] = Num;
                       
                        if (UpdateCompleted != null)
                        {
                            UpdateCompleted(num.ToString());
                        }
                    }
                    else
                    {
                        // Add is used only when the key is absent, because it throws for a key
                        // that already exists.
                        numSettings.Add("num", Num);
                        if (UpdateCompleted != null)
                        {
                            UpdateCompleted("0");
                        }

                    }

                }

            }
            catch
            {
              
            }
        }
    }
  
}
