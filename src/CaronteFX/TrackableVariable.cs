/*
 * Declares a contract for deep-cloning an object against a GameObject and then remapping its
 * CommandNode references through a map from each original node to its clone. It also declares a
 * numbered list of parameter properties.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CaronteFX
{
    public interface IMonoDeepClonable<T>
    {
        T DeepClone( GameObject fxData );
        bool UpdateNodeReferences( Dictionary<CommandNode,CommandNode> dictNodeToClonedNode );
    }

    /// <summary>
    /// Each value is set explicitly from 0 to 10, so reordering or inserting members leaves the
    /// existing numbers unchanged.
    /// </summary>
    public enum PARAMETER_MODIFIER_PROPERTY {
        VELOCITY_LINEAL			    =0,
        VELOCITY_ANGULAR		    =1,
        ACTIVITY				    =2,
        PLASTICITY				    =3,
        FREEZE					    =4,
        VISIBILITY				    =5,
        FORCE_MULTIPLIER		    =6,
        EXTERNAL_DAMPING		    =7,
        TARGET_POSITION			    =8,
        TARGET_ANGLE			    =9,
        UNKNOWN					    =10
    }
}
