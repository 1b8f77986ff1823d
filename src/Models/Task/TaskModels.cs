// WelnelorAPI.cs names this namespace as Task but uses nothing from it; this declaration only
// makes the namespace exist. The task model itself, NewTaskObject, stays in DorraRo where its
// callers look for it.
namespace DorraRo.Models.Task
{
}
