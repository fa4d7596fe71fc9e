namespace ArcGISCommon
{
    /// <summary>
    /// Holds an SDK object behind one of the shared interfaces, so shared code does not depend on
    /// the SDK type itself.
    /// </summary>
    /// <typeparam name="T">The wrapped SDK type.</typeparam>
    public abstract class Proxy<T> where T : class
    {
        protected Proxy(T target)
        {
            Target = target;
        }

        /// <summary>
        /// The wrapped object; may be null.
        /// </summary>
        public T Target { get; }

        public bool HasTarget()
        {
            return Target != null;
        }
    }
}
