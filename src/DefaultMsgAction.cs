/*
 * Message box action with an empty argument array whose Execute returns without doing anything.
 */
namespace GrowaloneXNAEdition
{
    public class DefaultMsgAction : MessageBoxAction
    {
        public DefaultMsgAction() : base(new MessageActionArgument[0])
        {
        }

        public override void Execute()
        {
            return;
        }
    }
}
