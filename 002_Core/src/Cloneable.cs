/*
 * Gives subclasses a shallow memberwise Clone typed as T, which is null when the object isn't a T.
 */
namespace Core
{
    public abstract class Cloneable <T> where T : class
    {
        public T Clone()
        {
            return this.MemberwiseClone() as T;
        }
    }
}
