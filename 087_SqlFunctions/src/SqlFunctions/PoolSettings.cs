namespace SqlFunctions
{
    /// <summary>
    /// Times are in milliseconds. An idleTimeout of 0 or less disables the idle check, and a
    /// lifetime of 0 or less disables Prune.
    /// </summary>
    internal class PoolSettings
    {
        public int initialSize;

        public int maxSize;

        public int lifetime;

        public int idleTimeout;

        public int waitTimeout;

        public bool pooling;

    public bool validateOnAcquire;

    public PoolSettings(int initialSize, int maxSize, int lifetime, int idleTimeout, int waitTimeout, bool pooling, bool validateOnAcquire)
    {
      this.initialSize = initialSize;
      this.maxSize = maxSize;
      this.lifetime = lifetime;
      this.idleTimeout = idleTimeout;
      this.waitTimeout = waitTimeout;
      this.pooling = pooling;
      this.validateOnAcquire = validateOnAcquire;
    }
    }
}
