/*
 * Base class for store back ends. Its operations are empty virtuals, and its text getters return
 * the string "null", not a null reference, until a subclass overrides them.
 */
using System;

public class IAPInterface 
{
    protected IAPManager _manager;

    public void SetManager(IAPManager manager)
    {
        _manager = manager;
    }

    public virtual void InitializeWithProducts()
    {
    }

    public virtual void PurchaseProduct(string id)
    {
    }

	public virtual void RestoreProducts(Action<bool> callback)
    {
    }

    public virtual string GetProductTitle(string id)
    {
        return "null";
    }

    public virtual string GetProductDescription(string id)
    {
        return "null";
    }

    public virtual string GetProductPrice(string id)
    {
        return "null";
    }
}
