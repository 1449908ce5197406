namespace Quavilor.SecondScreen.Connection.Protocol
{
	/// <summary>
	/// Member names are the method words on the wire; parsing is case-sensitive, and the first
	/// member is what an unparsed method falls back to.
	/// </summary>
	public enum MethodType
	{
		/// <summary>
		/// tx/rx
		/// Source使用Mirroring前通知Sink準備，於通訊connect()後傳送
		/// </summary>
		SETUP,

		/// <summary>
		/// tx/rx
		/// Mirroring結束，傳送MIRROR請求結束共享顯示畫面
		/// </summary>
		TEARDOWN,

		/// <summary>
		/// tx/rx
		/// Sink播放狀態設置
		/// Source設置鏡像螢幕自動旋轉開啟或關閉
		/// </summary>
		SET,


		/// <summary>
		/// tx/rx
		/// 取得Source印製加密碼
		/// 取得播放設備狀態屬性
		/// </summary>
		GET,


		/// <summary>
		/// rx
		/// sink傳送鏡像螢幕資訊給Source
		/// Source傳送鏡像螢幕資訊給Sink
		/// </summary>
		INFO,
	}

	public enum PlaybackStatus
	{
		/// <summary>
		/// Lowercase names match the wire values; play is first so it is the default.
		/// </summary>
		play,
		pause,
	}

	public enum RotationDegree
	{
		/// <summary>
		/// Receiving maps degree text to these members by hand; the numbers are not degrees.
		/// </summary>
		Degree0 = 0,
		Degree90 = 1,
		Degree180 = 2,
		Degree270 = 3,
	}

	/// <summary>
	/// Member names are the wire values; enable is first, so it is what a bad value falls back to.
	/// </summary>
	public enum ScreenSaverState
	{
		/// <summary>
		/// Screen saver is enabled
		/// </summary>
		enable,
		/// <summary>
		/// Screen saver is disable
		/// </summary>
		disable,
	}

	public enum AutoRotationState
	{
		enable,
		disable,
	}

	public enum WiFiConnectionState
	{
		/// <summary>
		/// Member names are written as the wire value when sending.
		/// </summary>
		stay,
		disconnect,
		connect,
	}

	public enum HardwareCursorState
	{
		/// <summary>
		/// 游標顯示在內容下方
		/// </summary>
		enable,
		/// <summary>
		/// 游標顯示在內容上方
		/// </summary>
		disable,
	}
}
