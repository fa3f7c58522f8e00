/*
 * Contract for initialising, reading and writing a typed value by tag.
 */
namespace Common
{
    interface IXmlType<T>
    {
        void Init(string tag, T defValue);
        void Get(string tag, out T value);
        void Set(string tag, T value);
    }
}
