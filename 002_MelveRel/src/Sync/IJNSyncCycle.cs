namespace MelveRel.Sync
{
    /// <summary>
    /// Sync lifecycle: start, one update per simulated step of dt ms, destroy.
    /// </summary>
    public interface IJNSyncCycle
    {
        void OnSyncStart();
        void OnSyncUpdate(int dt);
        void OnSyncDestroy();
    }

    public interface IJNSyncId
    {
        ulong Id { get; }
    }
}
