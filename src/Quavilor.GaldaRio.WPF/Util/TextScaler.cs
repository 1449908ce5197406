/*
 * Applies a ScaleTransform to a WPF element's layout so that its text follows the system text
 * scale factor. Initialize binds one element and subscribes to its Loaded, Unloaded and FontSize
 * changes and to the settings singleton, then calls UpdateFontSize. Each of those events calls
 * UpdateFontSize again, which reads the element's font size, computes the scale and places the
 * single reused transform at the end of the element's LayoutTransform group. Unloaded runs
 * Cleanup, which removes that transform and the subscriptions and clears the element, so the
 * instance does nothing more until Initialize is called again.
 */
using Quavilor.GaldaRio.WPF.WeakEvent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Quavilor.GaldaRio.WPF.Util
{
    /// <summary>
    /// 글씨 크기 배율을 처리하기 위한 클래스
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class TextScaler<T> : IWeakEventListener<TextScaleFactorChangedEventArgs> where T : FrameworkElement
    {
        private T _targetElement;  // 대상 텍스트 개체
        /// <summary>
        /// One instance is created per binding and then mutated, never replaced, so that
        /// RemoveScaleTransform can find it by reference inside the element's transform group.
        /// </summary>
        private ScaleTransform _fontScaleTransform; // 크기변환 개체

        public TextScaler()
        {
        }

        ~TextScaler()
        {
            _targetElement = null;
            _fontScaleTransform = null;
        }
        #region PublicApi

        /// <summary>
        /// 초기화 함수
        /// </summary>
        /// <param name="targetElement"></param>
        public void Initialize(T targetElement)
        {
            try
            {
                // A second Initialize while an element is bound is ignored, so rebinding needs
                // Cleanup first.
                if (_targetElement != null) { return; }
                if (targetElement == null) { return; }

                _targetElement = targetElement;
                _fontScaleTransform = new ScaleTransform();
                // Removing before adding means the handlers are never attached twice to the same
                // element.
                RemoveEventHandlers();
                AddEventHandlers();
                UpdateFontSize();
            }
            catch (Exception)
            {
            }


        }

        /// <summary>
        /// 정리함수
        /// </summary>
        public void Cleanup()
        {
            try
            {
                // The transform is removed while _targetElement still refers to the element;
                // clearing the field first would turn both removals into no-ops, because they
                // return on null.
                RemoveScaleTransform(_targetElement);
                RemoveEventHandlers();
                _targetElement = null;
                _fontScaleTransform = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 지정한 TextBlock의 글씨크기를 갱신하는 함수
        /// </summary>
        public async void UpdateFontSize()
        {
            try
            {
                if (_targetElement == null) { return; }
                // The update is queued on the element's dispatcher at Render priority so that it
                // runs on the UI thread. Callers of this async void method return before the
                // update runs.
                await this._targetElement.Dispatcher.InvokeAsync(() =>
                {
                    // Checked again inside the queued work, because Cleanup may have cleared the
                    // element between queueing and running.
                    if (_targetElement == null) { return; }

                    //글씨크기 획득
                    double fontSize = GetFontSize(_targetElement);
                    // A size of 0 means no font size was found, so any transform already applied
                    // is left as it is.
                    if (fontSize <= 0) { return; }

                    //글씨배율 계산
                    double scale = TextScaleCalculator.CalculateFontScale(fontSize, UISettingsWrapper.Instance.TextScaleFactor);

                    // 글씨크기 배율 트랜스폼 획득
                    var transform = GetFontScaleTransform(scale);

                    // 컨트롤에 글씨크기 배율 트랜스폼추가
                    AddScaleTransform(_targetElement, transform);

                }, System.Windows.Threading.DispatcherPriority.Render);
            }
            catch (Exception)
            {
            }


        }

        #region EventHandling



        /// <summary>
        /// 텍스트 박스 이벤트 핸들러 추가를 위한 메소드
        /// </summary>
        private void AddEventHandlers()
        {
            if (_targetElement == null) { return; }

            this._targetElement.Loaded += TargetElement_Loaded;
            this._targetElement.Unloaded += TargetElement_Unloaded;
            // The FontSize descriptor is looked up by name on the element's runtime type, and the
            // null-conditional skips types without such a property. AddValueChanged keeps this
            // handler referenced until RemoveValueChanged runs, so RemoveEventHandlers has to be
            // reached.
            System.ComponentModel.DependencyPropertyDescriptor.FromName("FontSize", _targetElement.GetType(), _targetElement.GetType())?.AddValueChanged(_targetElement, this.TargetElement_FontSizeChanged);
            // Registers for scale-factor changes, which arrive through ReceiveEvent.
            UISettingsWrapper.Instance.AddListener(this);
        }

        /// <summary>
        /// 텍스트 박스 이벤트 핸들러 제거를 위한 메소드
        /// </summary>
        private void RemoveEventHandlers()
        {
            if (_targetElement == null) { return; }

            this._targetElement.Loaded -= TargetElement_Loaded;
            this._targetElement.Unloaded -= TargetElement_Unloaded;
            // Uses the same name lookup as AddEventHandlers, so the same descriptor is
            // unsubscribed.
            System.ComponentModel.DependencyPropertyDescriptor.FromName("FontSize", _targetElement.GetType(), _targetElement.GetType())?.RemoveValueChanged(_targetElement, this.TargetElement_FontSizeChanged);
            // Without this, the settings singleton would keep notifying this instance after the
            // element is gone.
            UISettingsWrapper.Instance.RemoveListener(this);
        }

        #endregion
        #endregion

        #region Privateapi~
        /// <summary>
        /// 컨트롤에서 설정된 FontSize 속성을 획득하는 함수
        /// </summary>
        /// <param name="targetElement"></param>
        /// <returns></returns>
        private double GetFontSize(T targetElement)
        {
            // 0 is the not-found result that UpdateFontSize skips. Sources are tried in order: a
            // ContentPresenter style setter, then TextBlock.FontSizeProperty, then
            // Control.FontSizeProperty.
            double fontSize = 0;
            try
            {
                if (targetElement == null) { return fontSize; }

                // 컨텐츠 프레젠터 중
                // FontSize가 Style로 묶인컨트롤만 적용되게 처리.
                if (TryGetFontSizeFromContentPresenterResources(targetElement, out fontSize)) {
                    return fontSize;
                }

                //컨트롤 안에 TextBlock.FontSize 속성이 있는경우, 해당 값을 반환
                object value = null;
                value = targetElement.GetValue(TextBlock.FontSizeProperty);
                // GetValue returns the size boxed as an object, and its text is parsed back into a
                // double under the current culture, the same culture ToString used.
                if (value != null && double.TryParse(value.ToString(), out fontSize))
                {
                    return fontSize;
                }

                //컨트롤 안에 Control.FontSize 속성이 있는경우, 해당 값을 반환
                value = targetElement.GetValue(Control.FontSizeProperty);
                if (value != null && double.TryParse(value.ToString(), out fontSize))
                {
                    return fontSize;
                }



            }
            catch (Exception)
            {
            }
            return fontSize;
        }

        ///ContentPresenter의 자원 중 FontSize관련 Style값이 있다면 반환하는 함수
        private bool TryGetFontSizeFromContentPresenterResources(T targetElement, out double fontSize)
        {
            fontSize = 0;

            //ContentPresenter의 자원 딕셔너리에서 Style 타입의 자원만 추출하여, FontSize가 바인딩된 Style값이 있는지 확인
            if (targetElement is ContentPresenter)
            {
                // Only a ContentPresenter's own resource values are searched; a match still
                // requires a Style whose TargetType is exactly TextBlock.
                foreach (var res in targetElement.Resources?.Values)
                {
                    if (res is Style style && style.TargetType == typeof(TextBlock))
                    {
                        foreach (var setter in style.Setters)
                        {
                            // Only plain Setter entries for the TextBlock font size count, and the
                            // first one whose value parses wins.
                            if (setter is Setter styleSetter && styleSetter.Property == TextBlock.FontSizeProperty)
                            {
                                //Style에서 FontSize 값이 바인딩된 경우라면, 
                                //styleSetter.Value에 바인딩된 숫자 값이 들어있다.
                                if (double.TryParse(styleSetter.Value?.ToString(), out fontSize))
                                {
                                    return true;
                                }
                            }

                        }
                    }
                }
            }

            // false sends GetFontSize on to the element's own property values.
            return false;
        }

        /// <summary>
        /// 글씨크기 배율 트랜스폼을 획득하는 함수
        /// </summary>
        /// <param name="fontScaleFactor"></param>
        /// <returns></returns>
        private ScaleTransform GetFontScaleTransform(double fontScaleFactor)
        {
            // 글씨크기 배율 계산
            this._fontScaleTransform.ScaleX = fontScaleFactor;
            this._fontScaleTransform.ScaleY = fontScaleFactor;
            // Returns the shared instance, so setting ScaleX and ScaleY here also updates a copy
            // already in the element's group.
            return this._fontScaleTransform;
        }

        /// <summary>
        /// 지정한 컨트롤에 트랜스폼 추가하는 함수
        /// </summary>
        /// <param name="targetElement"></param>
        /// <param name="scaleTransform"></param>
        private void AddScaleTransform(T targetElement, ScaleTransform scaleTransform)
        {
            TransformGroup transformGroup = new TransformGroup();
            // An existing group is reused in place. Any other LayoutTransform is wrapped as the
            // first child of a new group, so it still applies before the scale.
            if (targetElement.LayoutTransform is TransformGroup existTransformGroup)
            {
                transformGroup = existTransformGroup;
            }
            else
            {
                transformGroup.Children.Add(targetElement.LayoutTransform);
            }

            // Removing an earlier copy of the shared transform first means the group holds it
            // exactly once, as its last child.
            RemoveScaleTransform(targetElement);
            transformGroup.Children.Add(scaleTransform);

            // This assignment matters for a newly built group; for a reused group it sets the same
            // object again.
            targetElement.LayoutTransform = transformGroup;
        }

        /// <summary>
        /// 지정한 컨트롤에 트랜스폼 제거하는 함수
        /// </summary>
        /// <param name="targetElement"></param>
        private void RemoveScaleTransform(T targetElement)
        {
            if (targetElement == null) { return; }

            // Only a TransformGroup can contain the shared transform, so any other LayoutTransform
            // is left untouched.
            if (targetElement.LayoutTransform is TransformGroup transformGroup)
            {
                Transform scaleTransform = null;
                foreach (var res in transformGroup.Children)
                {
                    // The reference comparison matches only the instance owned by this scaler,
                    // leaving other transforms in the group in place.
                    if (res == this._fontScaleTransform)
                    {
                        scaleTransform = res;
                        break;
                    }
                }

                if (scaleTransform != null)
                {
                    transformGroup.Children.Remove(scaleTransform);
                }
            }
        }
        #endregion

        #region Receive

        public void ReceiveEvent(TextScaleFactorChangedEventArgs args)
        {
            // The factor carried in args is not used, because UpdateFontSize reads the current
            // setting itself.
            UpdateFontSize();
        }

        #endregion
        #region Eventhandling
        private void TargetElement_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateFontSize();
        }

        private void TargetElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cleanup also removes the Loaded handler, so if the element is loaded again it is not
            // rescaled unless Initialize is called again.
            Cleanup();
        }

        private void TargetElement_FontSizeChanged(object sender, EventArgs e)
        {
            // A new FontSize changes the computed ratio, so the transform is recalculated.
            UpdateFontSize();
        }
        #endregion
    }
}
