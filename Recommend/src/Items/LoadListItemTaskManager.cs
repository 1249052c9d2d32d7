/*
 * Runs list page loads one at a time per TaskName. FreeLoadTask starts a task at once when no
 * group exists for its name; otherwise it queues the task. Each request's callback calls IfRemove,
 * which starts the next queued task or drops the group, so a group stays present while loads of
 * that name run one after another. SelectDealTask sends marketplace tasks to the paged
 * GetFreeAppInfoList and all others to GetList, with ranges from GetEndIndex. Both paths set a
 * busy flag on IBusying hosts, replace ItemsSource for the first page, append on later pages, and
 * advance the task with DownPage.
 */
using System;
using Recommend.Controls;
using Recommend.Core;
using Recommend.Data;
using System.Diagnostics;
using System.Collections.Generic;

namespace Recommend.Items
{
    /// <summary>
    /// 加载应用列表的任务管理器！！
    /// </summary>
    public static class LoadListItemTaskManager
    {
        /// <summary>
        /// Waiting tasks by TaskName. The queue never holds the running task, because the first
        /// task is started without being queued and later ones are dequeued before they start.
        /// </summary>
        static Dictionary<string, Queue<LoadListItemTask>> Taskgroup;

        static LoadListItemTaskManager()
        {
            Taskgroup = new Dictionary<string, Queue<LoadListItemTask>>();
        }

        public static void FreeLoadTask(LoadListItemTask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException();
            }

            // Completed tasks and tasks already loading are ignored, so repeated calls for the
            // same task cannot start a second request.
            if ((task.IsCompleted) || task.IsLoading)
            {
                return;
            }

            //还没有此类任务
            if (!Taskgroup.ContainsKey(task.TaskName))
            {
                Taskgroup.Add(task.TaskName, new Queue<LoadListItemTask>());
                //当前展示任务
                SelectDealTask(task);
            }
            else
            {
                //当前已有任务数量为空，或者该任务不正在执行或者不相同的话吧任务添加入队列
                if ((Taskgroup[task.TaskName].Count == 0) ||
                    (task.DownLoadCount != Taskgroup[task.TaskName].Peek().DownLoadCount))
                {
                    // A waiting task is added when the queue is empty or when its DownLoadCount
                    // differs from the head's. Only the head is compared, so a match further back
                    // is still added.
                    Taskgroup[task.TaskName].Enqueue(task);
                }
            }
        }

        private static void IfRemove(LoadListItemTask task)
        {
            //当前展示查看的状态的
            if (Taskgroup[task.TaskName].Count > 0)
            {
                // The next task starts inside the finished task's callback, before that task's
                // IsLoading is cleared.
                var newTask = Taskgroup[task.TaskName].Dequeue();
                //回调获取到数据后我们发起下次调用！
                SelectDealTask(newTask);
            }
            else
            {
                // Removing the group lets the next FreeLoadTask for this name start a request
                // immediately.
                Taskgroup.Remove(task.TaskName);
            }
        }

        private static void SelectDealTask(LoadListItemTask task)
        {
            if (task.TaskType == TaskType.MarketPlace)
            {
                MarketPlaceDealTask(task);
            }
            else
            {
                QuavaLixDealTask(task);
            }
        }

        /// <summary>
        /// WP7 应用商店推荐
        /// </summary>
        /// <param name="task"></param>
        private static void MarketPlaceDealTask(LoadListItemTask task)
        {
            #region WP7店铺特殊处理；

            //获取悬念的
            var control = task.Host as IBusying;
            if (control != null)
            {
                // The host stays busy until the callback clears the flag, which happens on success
                // and on failure.
                control.IsBusying = true;
            }

            AppInfoManager manager = new AppInfoManager();
            // Set before the request so FreeLoadTask ignores this task while it is in flight.
            task.IsLoading = true;
            //预获取数据
            if (task.DownLoadCount == 0)
            {
                // For the first page, FirstCount items are requested with an empty marker, and
                // zh-CN is put in front of Param. The returned Args becomes NextCode, the marker
                // for the next page, and DownPage then advances Start by FirstCount.
                manager.GetFreeAppInfoList(
                       (args) =>
                           {
                               if (args.Exception == null)
                               {
                                   task.NextCode = args.Result.Args.ToString();
                                   task.Host.ItemsSource = args.Result;
                                   task.DownPage();
                               }
                               else
                               {
                                   InformBar.ShowText(args.Exception.Message, EffectType.Base);
                               }

                               if (control != null)
                               {
                                   control.IsBusying = false;
                               }


                               // This runs on success and on failure, so a failed request still
                               // lets the next queued task start.
                               IfRemove(task);
                               task.IsLoading = false;
                           }, task.LoadType, ("zh-CN" + task.Param), task.FirstCount, "");
            }
            else
            {
                manager.GetFreeAppInfoList(
                    (args) =>
                    {
                        if (args.Exception == null)
                        {
                            task.NextCode = args.Result.Args.ToString();
                            // Later pages append to the AppItemInfoList that the first page set as
                            // ItemsSource, so the host must still be bound to it.
                            var List = task.Host.ItemsSource as AppItemInfoList;
                            foreach (var item in args.Result)
                            {
                                List.Add(item);
                            }
                            task.DownPage();
                        }
                        else
                        {
                            InformBar.ShowText(
                                args.Exception.Message,
                                EffectType.Base);
                        }

                        if (control != null)
                        {
                            control.IsBusying = false;
                        }


                        IfRemove(task);
                        task.IsLoading = false;

                    }, task.LoadType, ("zh-CN" + task.Param), task.Count, task.NextCode);
            }

            #endregion

        }

        /// <summary>
        /// WP7 推荐调用；
        /// </summary>
        /// <param name="task"></param>
        private static void QuavaLixDealTask(LoadListItemTask task)
        {
            //获取悬念的
            var control = task.Host as IBusying;
            if (control != null)
            {
                control.IsBusying = true;
            }

            AppInfoManager manager = new AppInfoManager();
            task.IsLoading = true;
            //预获取数据
            if (task.DownLoadCount == 0)
            {
                manager.GetList(
                           (args) =>
                           {
                               if (args.Exception == null)
                               {
                                   // On this path Args carries the total app count, which is kept
                                   // in NextCode.
                                   task.NextCode = args.Result.Args.ToString();
                                   task.Host.ItemsSource = args.Result;
                                   task.DownPage();
                                   // Once Start reaches the total, the list is complete. For
                                   // example, with a total of 25 and Count 10, pages move Start to
                                   // 10, 20 and 30, and the third page marks the task completed.
                                   if (Convert.ToInt32(task.NextCode) <= task.Start)
                                   {
                                       task.IsCompleted = true;
                                   }
                               }
                               else
                               {
                                   InformBar.ShowText(
                                       args.Exception.Message,
                                       TimeSpan.FromSeconds(3),
                                       EffectType.Base);
                                   // A failed load marks the task completed, so FreeLoadTask
                                   // ignores it until Clear resets it.
                                   task.IsCompleted = true;
                               }

                               if (control != null)
                               {
                                   control.IsBusying = false;
                               }
                               IfRemove(task);
                               task.IsLoading = false;

                           }, task.TaskName, task.LoadType, task.Start, GetEndIndex(task));
            }
            else
            {
                manager.GetList(
                    (args) =>
                    {
                        if (args.Exception == null)
                        {
                            task.NextCode = args.Result.Args.ToString();
                            var List = task.Host.ItemsSource as AppItemInfoList;
                            foreach (var item in args.Result)
                            {
                                Debug.WriteLine(item.Name);
                                List.Add(item);
                            }
                            Debug.WriteLine("");
                            task.DownPage();
                            if (Convert.ToInt32(task.NextCode) <= task.Start)
                            {
                                task.IsCompleted = true;
                            }
                        }
                        else
                        {
                            InformBar.ShowText(
                                args.Exception.Message,
                                TimeSpan.FromSeconds(3),
                                EffectType.Base);
                            task.IsCompleted = true;
                        }

                        if (control != null)
                        {
                            control.IsBusying = false;
                        }
                        IfRemove(task);
                        task.IsLoading = false;
                    }, task.TaskName, task.LoadType, task.Start, GetEndIndex(task));
            }
        }

        /// <summary>
        /// Gives Start plus Count, capped at the total in NextCode when fewer remain. For example,
        /// with Start 20 and Count 10, a total of 25 gives 25 and a total of 100 gives 30. An empty
        /// NextCode, as before the first page, gives Start plus Count.
        /// </summary>
        private static int GetEndIndex(LoadListItemTask task)
        {
            if (String.IsNullOrEmpty(task.NextCode))
            {
                return task.Count + task.Start;

            }
            if ((Convert.ToInt32(task.NextCode) - task.Start) > task.Count)
            {
                return task.Count + task.Start;
            }

            return Convert.ToInt32(task.NextCode);
        }
    }
}
