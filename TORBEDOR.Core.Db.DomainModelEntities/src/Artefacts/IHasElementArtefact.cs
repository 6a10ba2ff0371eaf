/*
 * Same contract shape for an ApplicationElement artefact: a presence check next to its getter and
 * setter.
 */
using System;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Artefacts
{
    public interface IHasElementArtefact
    {
        Boolean IsArtefactSet();
        ApplicationElement GetElementArtefact();
        void SetElementArtefact(ApplicationElement element);
    }
}
