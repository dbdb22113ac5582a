/*
 * Describes one recognition box to draw: index, title, message text, color name defaulting to
 * Green, integer size and top-left corner, plus a computed anchor for its message label.
 */
using Core.WPF.Binding;
using System;
using System.Windows.Media;
namespace AiVideoSystem.Model
{
    public class RectangleFrame : BindableBase
    {
        #region "识别框相关属性"
        private string _id = string.Empty;
        public string Index
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private string _title = string.Empty;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        private string _message = string.Empty;
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        private string _color = "Green";
        public string Color
        {
            get { return _color; }
            set { SetProperty(ref _color, value); }
        }

        /// <summary>
        /// Width and Height start at 0, so a new frame has no area until sized.
        /// </summary>
        private int _width = 0;
        public int Width
        {
            get { return _width; }
            set { SetProperty(ref _width, value); }
        }

        private int _height = 0;
        public int Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value); }
        }
        private int _startX = 0;
        public int X
        {
            get { return _startX; }
            set { SetProperty(ref _startX, value); }
        }
        private int _startY = 0;
        public int Y
        {
            get { return _startY; }
            set { SetProperty(ref _startY, value); }
        }

        /// <summary>
        /// Computed on each read: the box's horizontal middle shifted 10 left, with integer
        /// division; X = 100 and Width = 51 give 100 + 25 - 10 = 115.
        /// </summary>
        public int MessageX
        {
            get
            {
                return _startX + _width / 2 - 10;
            }
        }

        /// <summary>
        /// The label anchors at the box's top edge, the current Y.
        /// </summary>
        public int MessageY
        {
            get
            {
                return _startY;
            }
        }
        #endregion
    }
}
