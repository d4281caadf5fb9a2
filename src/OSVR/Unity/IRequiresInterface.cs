/*
 * Lets a component expose the client interface it depends on.
 */
using OSVR.ClientKit;

namespace OSVR.Unity
{
    public interface IRequiresInterface<T>
    {
        IInterface<T> Interface { get; }
    }
}
