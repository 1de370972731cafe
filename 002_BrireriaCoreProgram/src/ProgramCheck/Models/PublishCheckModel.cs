/*
 * A view model that adds no members of its own to ViewModelBase.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.ProgramCheck.Models
{
    public class PublishCheckModel:ViewModelBase
    {
        public PublishCheckModel() { }
    }
}
