/*
 * One parameterless call, OpenStore, that returns no result.
 */
namespace DorbeNix.Interfaces
{
    public interface IOpenStore
    {
        void OpenStore();
    }
}
