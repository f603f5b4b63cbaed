namespace GrowaloneXNAEdition
{
    /// <summary>
    /// A bool shared by reference, so a queued command sees the value change later.
    /// </summary>
    public class MBool
    {
        public bool value;

        public MBool(bool value)
        {
            this.value = value;
        }
    }
}
