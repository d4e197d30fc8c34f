namespace DefaultPluginModule
{
    /// <summary>
    /// Empty holder type; nothing in the shown code constructs or reads it.
    /// </summary>
    public class EffectConfigValue
    {
        public EffectConfigValue() { }

    }
}
