/*
 * Exposes a variant group's id, name, control kind and a settable hidden state.
 */
using System;

namespace Valvilio.Modules.Common
{
    public interface IVariantGroup
    {
        bool Hidden { get; set; }
        int VariantGroupID { get; }
        String VariantGroup { get; }
        ValvilioVariantControls VariantControlType { get; }
    }
}
