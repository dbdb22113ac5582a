namespace AiVideoSystem.Component
{
    /// <summary>
    /// 自定义组件命名空间（CommunicationView 引用）
    /// </summary>
    internal static class ComponentNamespace
    {
    }
}
