// Namespaces AdministrationController.cs (the designer's and admin portal's items) imports; it uses no type of them.
namespace eDocument.Api.Attributes
{
}

namespace eDocument.Api.Core.Handlers.Administration
{
}
