/*
 * Base for store items: subclasses override Init, Buy and Refresh, while by default Buy returns
 * PurchaseState.IDLE and the other two do nothing. m_levelProperties is left for subclasses to
 * fill and is exposed through LevelProperties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class BaseStoreItem
{
    protected enum State
    {
        UNAVAILABLE = 0,
        AVAILABLE,
        MAXED_OUT
    }

    protected List<StoreItemProperties> m_levelProperties;

    public BaseStoreItem()
    {
    }

    protected virtual void Init(XElement node)
    { 
    }
    
    public virtual PurchaseState Buy()
    {
        return PurchaseState.IDLE;
    }

    public virtual void Refresh()
    {
    }

    public List<StoreItemProperties> LevelProperties { get { return m_levelProperties; } }
}
