/*
 * Collects the fixed string tokens for camera moves, zoom, focus, aperture, presets, accessory
 * switches and stop; each trailing comment gives the numbered command code and meaning that token
 * stands for.
 */
namespace AiVideoSystem.Model
{
    class Command
    {
        public const string Up = "up"; //命令1.上
        public const string Down = "down"; //命令2.下
        public const string Left = "left"; //命令3.左
        public const string Right = "right"; //命令4.右
        public const string LeftUp = "leftUp"; //命令5.左上
        public const string RightUp = "rightUp"; //命令6.右上
        public const string LeftDown = "leftDown"; //命令7.左下
        public const string RightDown = "rightDown"; //命令8.右下
        public const string ZoomOut = "zoomOut"; //命令9.放大
        public const string ZoomIn = "zoomIn"; //命令10.缩小
        public const string FocusNear = "focusNear"; //命令11.焦距短
        public const string FocusFar = "focusFar"; //命令12.焦距长
        /// <summary>
        /// The numbers in the trailing comments skip 13 to 16, 22 to 24 and 33 to 126; they are
        /// labels only, since each constant stores just its string.
        /// </summary>
        public const string ApertureLarge = "apertureLarge"; //命令17.光圈大
        public const string ApertureSmall = "apertureSmall"; //命令18.光圈小
        public const string SetPreset = "setPreset"; //命令19.设置预置点
        public const string DelPreset = "delPreset"; //命令20.删除预置点
        public const string CallPreset = "callPreset"; //命令21.调用预置点
        /// <summary>
        /// From here through HeatOff the names end in On or Off but the values end in Open or
        /// Close, so any match must use the value, not the name.
        /// </summary>
        public const string WiperOn = "wiperOpen"; //命令25.雨刷打开
        public const string WiperOff = "wiperClose"; //命令26.雨刷关闭
        public const string LightOn = "lightOpen"; //命令27.补光灯打开
        public const string LightOff = "lightClose"; //命令28.补光灯关闭
        public const string FanOn = "fanOpen"; //命令29.风扇打开
        public const string FanOff = "fanClose"; //命令30.风扇关闭
        public const string HeatOn = "heatOpen"; //命令31.加热打开
        public const string HeatOff = "heatClose"; //命令32.加热关闭
        public const string Stop = "stop"; //命令127.返回

    }

}
