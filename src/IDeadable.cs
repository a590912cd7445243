/*
 * Something that can be told to be dead.
 */
public interface IDeadable
{
    bool IsDead { get; }
}
