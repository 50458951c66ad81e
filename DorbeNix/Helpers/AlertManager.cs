namespace DorbeNix.Helpers
{
    /// <summary>
    /// Alert durations that DisplayAlert passes to IAlertManager (ConstantList.AlertDurationShort/Long).
    /// </summary>
    public enum AlertManager
    {
        Short = 2,
        Long = 3
    }
}
