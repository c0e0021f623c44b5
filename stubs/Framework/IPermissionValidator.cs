// Stand-in for the maker's framework (GALREVAN.Framework.Business): the permission check that the
// core task service is given; nothing here calls it.
namespace GALREVAN.Framework.Business
{
    public interface IPermissionValidator
    {
    }

    public class PermissionValidator : IPermissionValidator
    {
    }
}
