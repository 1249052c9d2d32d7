/*
 * Attached-property helper that collapses a TextBlock by animating its Height back to the height
 * recorded when the block was first used, and expands it by clearing Height and then animating
 * from that recorded height to the new ActualHeight. Static dictionaries keyed by element hold the
 * recorded height, a pending-expand flag and the current collapse storyboard. SetIsExpanded
 * registers an element on its first call. Register hooks SizeChanged to run the expand animation
 * and Unloaded to clear all three entries.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System;
using System.Collections.Generic;

namespace Recommend.Controls
{
    /// <summary>
    /// 打开/收起文字状态
    /// </summary>
    public class TextBlockExpanded : DependencyObject
    {
        public TextBlockExpanded()
        {
        }
        static TextBlockExpanded()
        {
            
        }
        #region 字典存放信息
        /// <summary>
        /// 存放展开前高度
        /// </summary>
         static Dictionary<FrameworkElement, double> _Uis = new Dictionary<FrameworkElement, double>();
        /// <summary>
        /// 存放标记位
        /// </summary>
         static Dictionary<FrameworkElement, bool> _Uifg = new Dictionary<FrameworkElement, bool>();
        /// <summary>
        /// 存放收起动画
        /// </summary>
         static Dictionary<FrameworkElement, Storyboard> _Uisb = new Dictionary<FrameworkElement, Storyboard>();
        /// <summary>
        /// 确认运行标志位
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.RegisterAttached(
            "IsExpanded",
            typeof(bool),
            typeof(TextBlockExpanded),
            new PropertyMetadata(true));

        #endregion 
        #region 存取标记位语法糖
        /// <summary>
        /// Expanding only acts when Height holds a number, so a block already at auto height keeps
        /// its IsExpanded value unchanged. Collapsing always sets the property and starts a new
        /// storyboard toward the recorded height.
        /// </summary>
        public static void SetIsExpanded(TextBlock textBlock, bool isExpanded)
        {
            if (textBlock == null)
            {
                throw new ArgumentNullException("未设置对象到对象引用");
            }
            // Registration must come first because the collapse branch indexes _Uis. Register
            // records Height as it stands at this first call.
            if (!_Uis.ContainsKey(textBlock))
            {
                Register(textBlock);
            }
            if (isExpanded)
            {
                if (!double.IsNaN(textBlock.Height))
                {
                    // The collapse animation holds its end height over the local value, so it is
                    // stopped before NaN can take effect.
                    if (_Uisb.ContainsKey(textBlock))
                    {
                        _Uisb[textBlock].Stop();
                    }
                    textBlock.SetValue(IsExpandedProperty, isExpanded);
                    // NaN lets layout size the block to its full text. The SizeChanged that
                    // follows, with the flag set below, runs the expand animation.
                    textBlock.Height = double.NaN;
                    textBlock.TextTrimming = TextTrimming.None;
                    // Set here and consumed by the SizeChanged handler in Register.
                    _Uifg[textBlock] = true;
                }
            }
            else
            {
                textBlock.SetValue(IsExpandedProperty, isExpanded);
                // The storyboard is stored so a later expand can stop it. Its From is null, so the
                // collapse starts from the current height.
                textBlock.TextTrimming = TextTrimming.WordEllipsis;
                (_Uisb[textBlock] = BeginExpanded(textBlock, null, _Uis[textBlock])).Begin();

            }
        }
        /// <summary>
        /// Returns true for a block that was never set, since the registered default is true.
        /// </summary>
        public static bool GetIsExpanded(TextBlock textBlock)
        {
            return (bool)textBlock.GetValue(IsExpandedProperty);
        } 
        #endregion
        #region 自动注册函数
        /// <summary>
        /// 注册函数,对没有在字典中记录过得对象私有字典存储,并且调用动画
        /// </summary>
        private static void Register(FrameworkElement textBlock)
        {
            // Starts as null so the Unloaded lambda can refer to itself when it detaches.
            RoutedEventHandler routeHand = null;
            SizeChangedEventHandler sizeHand;
            _Uis.Add(textBlock, textBlock.Height);
            _Uifg.Add(textBlock, false);
            textBlock.SizeChanged += sizeHand=(s,e) =>
            {
                if (_Uifg[textBlock])
                {
                    if(_Uis.ContainsKey(textBlock))
                    {
                        // The flag is cleared before animating so the size changes caused by the
                        // animation itself do not start it again.
                        _Uifg[textBlock] = false;
                        // Example: a recorded height of 60 and a natural height of 180 animate
                        // from 60 to 180 over 600 ms. This storyboard is not kept in _Uisb.
                        BeginExpanded(textBlock, _Uis[textBlock], textBlock.ActualHeight).Begin();
                    }                   
                }
            };
            // Unloading drops the element from the static dictionaries and detaches the handlers.
            // The next Set call registers it again.
            textBlock.Unloaded += routeHand = (s, e) =>
            {
                _Uis.Remove(s as FrameworkElement);
                _Uifg.Remove(s as FrameworkElement);
                _Uisb.Remove(s as FrameworkElement);
                (s as FrameworkElement).Unloaded -= routeHand;
                (s as FrameworkElement).SizeChanged -= sizeHand;
            };

        }
        #endregion
        /// <summary>
        /// 动画调用函数
        /// </summary>
        static Storyboard BeginExpanded(FrameworkElement ui, double? from, double? to)
        {
            // Builds the storyboard without starting it, and callers call Begin. A null From or To
            // lets the animation use the property's current value for that end.
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = new Duration(TimeSpan.FromMilliseconds(600)),
                EasingFunction = new CircleEase()
            };
            Storyboard.SetTarget(da, ui);
            Storyboard.SetTargetProperty(da, new PropertyPath("Height"));
            sb.Children.Add(da);
            return sb;
        }
    }
}
