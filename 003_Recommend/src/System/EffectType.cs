using System.Windows;
namespace System {
    /// <summary>
    /// Declared in the System namespace, it needs no extra using directive to resolve.
    /// </summary>
    public enum EffectType {
        Base , LeftToRight , ToRight ,MiddleToRight,Toast
    }
}
