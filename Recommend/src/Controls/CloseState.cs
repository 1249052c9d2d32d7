/*
 * Declares three close outcomes: OK, None and Cancel.
 */
namespace Recommend.Controls {
    public enum CloseState { OK, None, Cancel }
}
