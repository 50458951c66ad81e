/*
 * Reports the app's version as a string and its build as an integer.
 */
namespace DorbeNix.Interfaces
{
    public interface IAppVersion
    {
        string GetVersion();

        int GetBuild();
    }
}
