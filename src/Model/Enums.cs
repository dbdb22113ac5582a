/*
 * Defines the message and display levels, the camera states and the alarm kinds used across the
 * program. Also turns an alarm code into its display name.
 */
using System.Collections.Generic;

namespace AiVideoSystem.Model
{
    /// <summary>
    /// 提示颜色（作为消息显示级别）
    /// </summary>
    public enum TipColor
    {
        Blue,
        Red,
        Nodefine
    }

    /// <summary>
    /// 消息级别
    /// </summary>
    public enum MsgLevel
    {
        Normal,
        Error
    }

    /// <summary>
    /// 摄像头状态：1 正常，2 断线
    /// </summary>
    public enum CameraStatus
    {
        /// <summary>
        /// The explicit values 1 and 2 let stored status codes be cast directly. Casting any other
        /// integer yields an unnamed value rather than an error.
        /// </summary>
        Valid = 1,
        DisConnect = 2
    }

    /// <summary>
    /// 报警类型
    /// </summary>
    public static class AlarmType
    {
        private static readonly Dictionary<string, string> Descriptions = new Dictionary<string, string>
        {
            { "hold", "护帮报警" },
            { "RQ_001", "入侵报警" },
            { "XW_001", "安全帽报警" },
            { "XW_002", "人员脱岗" },
            { "XW_023", "工装报警" },
            { "PD_006", "堆煤报警" },
            { "PD_003", "大块煤报警" },
            { "PD_001", "异物报警" },
            { "PD_501", "皮带带人" },
        };

        /// <summary>
        /// 报警类型名称，未知类型返回编码本身
        /// </summary>
        public static string GetDescription(string code)
        {
            string name;
            // Null is checked first because TryGetValue throws on a null key, so null comes back
            // as null. Keys match case-sensitively, so "pd_006" is returned unchanged, just like
            // an unlisted code such as "XX_999".
            return code != null && Descriptions.TryGetValue(code, out name) ? name : code;
        }
    }
}
