using System;

namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// Carries the video path, player position in seconds, and matching combobox index from the
    /// player to listeners.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        /// <summary>
        /// 外部修改影片路徑
        /// </summary>
        public string currentVideoPath;
        /// <summary>
        /// 查詢時影片秒數
        /// </summary>
        public float currentPlayerPos = 0;
        /// <summary>
        /// 此影片路徑對應之combobox index
        /// </summary>
        public int comboboxIndex = 0;

    }
    /// <summary>
    /// Tells the analysis task whether the source video changed or the run was stopped.
    /// </summary>
    public class AnalyzeStatusEventArgs : EventArgs
    {
        /// <summary>
        /// 影片路徑是否被外部修改
        /// </summary>
        public bool isSrcChanged = false;
        /// <summary>
        /// 分析任務是否已被停止
        /// </summary>
        public bool isStopped = false;
    }

    public class PredictDataArgs : EventArgs
    {
        /// <summary>
        /// 分析結果
        /// </summary>
        public FacePredictResult formattedPredictResult;
    }
}
