/*
 * Holds a command string plus address, speed and preset bytes.
 */
using Core.WPF.Binding;
namespace AiVideoSystem.Model
{
    internal class Ptz : BindableBase
    {
        public string Cmd;
        public byte addr;
        public byte speed;
        public byte preset; //0~254
    }
}
