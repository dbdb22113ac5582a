/*
 * Two int codes: 0 starts an action, 1 stops it.
 */
namespace AiVideoSystem.Model
{
    class PtzState
    {
        public const int ActionStart = 0;//启动动作
        public const int ActionStop = 1;//停止动作
    }
}
