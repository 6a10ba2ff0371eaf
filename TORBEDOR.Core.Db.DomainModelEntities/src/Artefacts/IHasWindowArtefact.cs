/*
 * Window variant of the artefact contract. Its IsArtefactSet signature matches the other two
 * interfaces, so one public method serves every one of them that a class implements.
 */
using System;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Artefacts
{
    public interface IHasWindowArtefact
    {
        Boolean IsArtefactSet();
        ApplicationWindow GetWindowArtefact();
        void SetWindowArtefact(ApplicationWindow window);
    }
}
