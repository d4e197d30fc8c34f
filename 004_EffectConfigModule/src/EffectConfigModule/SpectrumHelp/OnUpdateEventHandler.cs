/*
 * Defines a parameterless callback type that returns nothing, for signalling updates.
 */
namespace EffectConfigModule.SpectrumHelp
{
    public delegate void OnUpdateEventHandler();
}
