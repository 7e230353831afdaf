namespace ODataProvider {
    /// <summary>
    /// What a paged select keeps between pages (ODataProvider.OAuthSteps.cs: the row iterator that the
    /// stream context gives for an operation, held by a ResourceHolder in the connection's state
    /// store). What ResourceHolder calls: Dr releases it.
    /// </summary>
    internal partial interface DisposableHandle {
        void Dr();
    }
}
