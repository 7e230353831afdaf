/// <summary>
/// For objects that go stale: stamp them, then ask whether the stamp has expired.
/// </summary>
internal partial interface ITimestamped
{
    void SetTimestamp(DateTime horodatage);

    bool IsExpired();
}
