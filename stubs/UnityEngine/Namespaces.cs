// Stand-in for the UnityEngine.Serialization and UnityEngine.Assertions namespaces: src/ imports them
// (AudioController, EndlessUpgradeHolder, HeroDataHolder, GameUITitle) but uses nothing from them.
namespace UnityEngine.Serialization { }
namespace UnityEngine.Assertions { }
