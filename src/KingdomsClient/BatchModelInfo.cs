/*
 * Container holding a public list of BatchSubmodelInfo entries, with no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class BatchModelInfo
    {
        public List<BatchSubmodelInfo> Submodels;
    }
}
