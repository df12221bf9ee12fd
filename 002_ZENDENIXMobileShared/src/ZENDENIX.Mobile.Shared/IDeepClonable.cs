/*
 * Declares a single DeepClone method that returns a value of the type parameter T.
 */
namespace ZENDENIX.Mobile.Shared
{
    public interface IDeepClonable<T>
    {
        T DeepClone();
    }
}
