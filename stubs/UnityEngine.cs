// Stand-in for Unity, the engine, which is not rebuilt here. The game's files import this
// namespace but use none of its types, so it only has to exist.
namespace UnityEngine {}
