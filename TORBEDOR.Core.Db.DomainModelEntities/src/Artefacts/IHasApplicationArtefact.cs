/*
 * Contract for objects that carry one Application artefact, with a presence check alongside its
 * getter and setter.
 */
using System;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Artefacts
{
    public interface IHasApplicationArtefact
    {
        Boolean IsArtefactSet();
        Application GetApplicationArtefact();
        void SetApplicationArtefact(Application application);
    }
}
