// 替身：Core.DB 命名空间。程序只引用了该命名空间，没有用到其中的成员。
namespace Core.DB
{
    internal static class Placeholder
    {
    }
}
