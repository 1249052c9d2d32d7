/*
 * Lets a type expose a readable and writable IsBusying flag.
 */
namespace Recommend.Controls {
    public interface IBusying {
        bool IsBusying { get; set; }
    }
}
