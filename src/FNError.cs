/*
 * An error from the activation service: errorContent is the message shown to the player.
 */
public class FNError
{
    public string errorContent;

    public FNError(string errorContent)
    {
        this.errorContent = errorContent;
    }
}
