namespace DefaultPluginModule
{
    /// <summary>
    /// Empty holder type; nothing constructs or reads it.
    /// </summary>
    public class EffectConfigValue
    {
        public EffectConfigValue() { }

    }
}
