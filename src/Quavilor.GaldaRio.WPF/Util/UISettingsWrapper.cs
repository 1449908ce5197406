/*
 * Wraps the WinRT UISettings object as a lazily created, process-wide singleton. It exposes the
 * animation and text scale settings and forwards their change notifications to two weak-event
 * sources, one per event type. Consumers register through the AddListener overload that matches
 * their listener interface. If UISettings cannot be created, the properties fall back to
 * animations on and a factor of 1, and no change is forwarded.
 */
using System;
using Quavilor.GaldaRio.WPF.WeakEvent;

namespace Quavilor.GaldaRio.WPF.Util
{
    /// <summary>
    /// UISettings클래스를 OneUI에서 사용하기 위한 Wrapper 클래스
    /// </summary>
    internal class UISettingsWrapper : IWeakEventSource<AnimationsEnabledChangedEventArgs>, IWeakEventSource<TextScaleFactorChangedEventArgs>
    {
        /// <summary>
        /// Null when construction failed; the getters and the change handlers check this before
        /// using it.
        /// </summary>
        Windows.UI.ViewManagement.UISettings _uiSettings;

        // AnimationsEnabled / TextScaleFactor 리스너 목록
        WeakEventSource<AnimationsEnabledChangedEventArgs> _animationsEnabledChangedEventSource;
        WeakEventSource<TextScaleFactorChangedEventArgs> _textScaleFactorChangedEventSource;

        // Singleton
        private UISettingsWrapper()
        {
            // The event sources are created before the try, so listener registration still works
            // when UISettings is unavailable.
            _animationsEnabledChangedEventSource = new WeakEventSource<AnimationsEnabledChangedEventArgs>();
            _textScaleFactorChangedEventSource = new WeakEventSource<TextScaleFactorChangedEventArgs>();

            try
            {
                //UISettings 메시지를 수신할 핸들러 추가
                _uiSettings = new Windows.UI.ViewManagement.UISettings();
                // These subscriptions are the only path by which system changes reach the
                // weak-event sources.
                _uiSettings.AnimationsEnabledChanged += UISettings_AnimationsEnabledChanged;
                _uiSettings.TextScaleFactorChanged += UISettings_TextScaleFactorChanged;
            }
            catch (Exception)
            {}
        }

        private static object _instanceLockObject = new object();
        private static UISettingsWrapper _instance = null;
        public static UISettingsWrapper Instance
        {
            get
            {
                // The first check skips the lock once the instance exists. The second stops two
                // threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (_instanceLockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new UISettingsWrapper();
                        }
                    }
                }
                return _instance;
            }
        }

        // 에니메이션 사용여부
        public bool AnimationsEnabled
        {
            get {
                // Animations count as enabled when the system setting cannot be read.
                if (_uiSettings == null) return true;
                return _uiSettings.AnimationsEnabled; 
            }
        }

        /// <summary>
        /// 사용자가 시스템 설정에서 드롭다운 목록을 통해 읽는 텍스트 크기의 숫자를 반환합니다.
        /// </summary>
        /// <remarks>
        /// 읽기 쉬운 텍스트에서 텍스트 크기 슬라이더가 가장 작게 설정되어 있으면 0.8을 반환하고, 텍스트 크기 슬라이더가 가장 크게 설정된 경우 1.6을 반환합니다.
        /// </remarks>
        public double TextScaleFactor
        {
            get {
                // 1f widens to the double 1.0, which CalculateFontScale treats as no enlargement.
                if (_uiSettings == null) return 1f;
                return _uiSettings.TextScaleFactor; 
            }
        }



        #region EventHandling

        //Animations변경시 이벤트
        void UISettings_AnimationsEnabledChanged(Windows.UI.ViewManagement.UISettings sender, Windows.UI.ViewManagement.UISettingsAnimationsEnabledChangedEventArgs args)
        {
            try
            {
                if (_uiSettings == null) { return; }
                RaiseEvent(new AnimationsEnabledChangedEventArgs(this, _uiSettings.AnimationsEnabled));
            }
            catch (Exception)
            {}

        }


        //글씨크기배율 변경시 이벤트
        void UISettings_TextScaleFactorChanged(Windows.UI.ViewManagement.UISettings sender, object args)
        {
            try
            {
                if (_uiSettings == null) { return; }
                // The factor is read again from _uiSettings rather than taken from the system
                // event's arguments.
                RaiseEvent(new TextScaleFactorChangedEventArgs(this, _uiSettings.TextScaleFactor));
            }
            catch (Exception)
            { }

        }

        #endregion

        #region IWeakEventSource Methods

        // AnimationsEnabled 관련 메소드
        public void AddListener(IWeakEventListener<AnimationsEnabledChangedEventArgs> listener)
        {
            // Null listeners are ignored, here and in every other Add and Remove method.
            if (listener != null) { _animationsEnabledChangedEventSource.AddListener(listener); }
        }

        public void RemoveListener(IWeakEventListener<AnimationsEnabledChangedEventArgs> listener)
        {
            if (listener != null) { this._animationsEnabledChangedEventSource.RemoveListener(listener); }
        }

        public void RaiseEvent(AnimationsEnabledChangedEventArgs args)
        {
            this._animationsEnabledChangedEventSource.RaiseEvent(args);
        }


        // TextScaleFactor 관련 메소드
        public void AddListener(IWeakEventListener<TextScaleFactorChangedEventArgs> listener)
        {
            if (listener != null) { _textScaleFactorChangedEventSource.AddListener(listener); }
        }

        public void RemoveListener(IWeakEventListener<TextScaleFactorChangedEventArgs> listener)
        {
            if (listener != null) { this._textScaleFactorChangedEventSource.RemoveListener(listener); }
        }

        public void RaiseEvent(TextScaleFactorChangedEventArgs args)
        {
            this._textScaleFactorChangedEventSource.RaiseEvent(args);
        }

        #endregion
    }
}
