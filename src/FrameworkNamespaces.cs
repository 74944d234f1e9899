// Namespaces of the maker's frameworks that the game's files import. Nothing the game's scripts
// call lives in them, so they are declared without members.

namespace Quavivan.Core
{
}

namespace TS
{
}

namespace TSCore.Data
{
}

namespace UR.Factories
{
}

namespace UR.Player
{
}

namespace URC.Analytics
{
}
