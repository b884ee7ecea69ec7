/// <summary>
/// Abstract base for a platform payment and identity service, held in a protected static instance.
/// Its defaults report not initialized, language EN and empty IDs, and only GetAuthSessionTicket
/// must be implemented.
/// </summary>
public abstract class PaymentAndAppID {

    protected static PaymentAndAppID m_instance = null;

    protected PaymentAndAppID()
    {
    }

    /// <summary>
    /// Does nothing when no instance has been set.
    /// </summary>
    public static void DestroyInstance()
    {
        if (m_instance != null)
        {
            m_instance.Destroy();
        }
    }

    public virtual bool IsInitialized
    {
        get 
        {
            return false;
        }
    }

    public virtual string Language
    {
        get
        {
            return "EN";
        }
    }
    public virtual string GetPlatformID()
    {
        return string.Empty;
    }


    public string GetHardwareUniqueID()
    {
        return string.Empty;
    }


    public virtual void InitializePayment()
    {
    }

    public abstract void GetAuthSessionTicket();

    public virtual void Update()
    { 
    }

    protected virtual void Destroy() {}

}
