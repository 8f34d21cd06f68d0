/*
 * Registers the scene's background services with the Zenject container: one shared
 * BackgroundManager, one CommandManager, the three serialized stock assets, and the default place
 * name.
 */
using Commands;
using PRIRETRO;
using UnityEngine;
using Zenject;

namespace Background
{
    /// <summary>
    /// Binds the background system for the scene from its serialized stocks and the default place's name.
    /// </summary>
    public class BackgroundInstaller : MonoInstaller
    {
        [SerializeField] private SpriteStock spriteStock;
        [SerializeField] private VideoLibrary videoLibrary;
        [SerializeField] private TransitionEffectsStock transitionEffectsStock;
        [SerializeField] private string defaultPlaceName;

        public override void InstallBindings()
        {
            // Requests for BackgroundManager or for any interface it implements all get the same
            // single instance.
            Container.BindInterfacesAndSelfTo<BackgroundManager>().AsSingle();
            Container.Bind<CommandManager>().AsSingle();
            Container.BindInstance(spriteStock);
            Container.BindInstance(videoLibrary);
            Container.BindInstance(transitionEffectsStock);
            // Injection points must ask for this exact id to get the name.
            Container.BindInstance(defaultPlaceName).WithId("DefaultLastUsedBGPlaceName");
        }
    }
}
