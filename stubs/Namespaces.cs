// Stand-in: namespaces of the maker's framework that the files import and take no type from.
namespace kairo.util {}
namespace kairo.resource {}
namespace kairo.unity.graphics {}
namespace kairo.surface {}
