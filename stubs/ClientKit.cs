// A stand-in for the OSVR ClientKit of the head tracker: src/ names this interface and calls none of its members.
namespace OSVR.ClientKit
{
    public interface IInterface<T>
    {
    }
}
