/*
 * Names a list of Guids and adds no members to List<Guid>.
 */
using System;
using System.Collections.Generic;

namespace Priderel.PatientPortal.ServiceModels.BBE
{
    public class GuidList : List<Guid>
    {
    }
}
