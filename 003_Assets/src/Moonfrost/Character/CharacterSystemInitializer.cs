/*
 * Creates one instance each of the equipment service, targeting and input system, passes them into
 * a new CharacterMaster, and registers all four with the active service locator, awaiting each
 * registration in turn.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Services;

namespace Moonfrost.Character
{
    public class CharacterSystemInitializer : IInstaller
    {
        public async UniTask InstallServices()
        {
            PlayerEquipmentService equipment = new PlayerEquipmentService();
            PlayerCharacterTargeting targeting = new PlayerCharacterTargeting();
            CharacterInputSystem input = new CharacterInputSystem();

            await ServiceLocator.Active.Register<CharacterMaster>(new CharacterMaster(input, equipment, targeting));
            await ServiceLocator.Active.Register<PlayerEquipmentService>(equipment);
            await ServiceLocator.Active.Register<PlayerCharacterTargeting>(targeting);
            await ServiceLocator.Active.Register<CharacterInputSystem>(input);
        }
    }
}
