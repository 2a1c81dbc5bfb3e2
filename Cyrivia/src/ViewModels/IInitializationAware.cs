/*
 * Lets view models receive untyped initialization parameters and later undo initialization.
 */
namespace Cyrivia.ViewModels
{
    public interface IInitializationAware
    {
        void Initialize(object initParams);
        void Unitialize();
    }
}
