/// <summary>
/// Step contract: Validate returns a bool, GetState returns an object, and Execute runs the step.
/// </summary>
internal interface IProcessStep
{
    bool Validate();

    object GetState();

    void Execute();
}
