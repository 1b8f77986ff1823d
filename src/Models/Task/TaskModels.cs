namespace DorraRo.Models.Task
{
    /// <summary>
    /// The namespace that WelnelorAPI names as Task. The task model itself, NewTaskObject, stays in
    /// DorraRo where its callers look for it.
    /// </summary>
    internal static class TaskModels
    {
    }
}
