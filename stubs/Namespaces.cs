// Stand-in for packages the scripts name with `using` and use nothing of (the game's SgLib, the Standard
// Assets' image effects, the engine's scene management). Compiled into the game's assembly, since an
// empty namespace only exists inside one assembly.
namespace SgLib { }
namespace UnityStandardAssets.ImageEffects { }
namespace UnityEngine.SceneManagement { }
