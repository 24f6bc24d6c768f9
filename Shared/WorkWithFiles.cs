/*
 * Defines a class whose only member is an empty parameterless constructor.
 */
using System.Resources;


namespace Shared
{
    public class WorkWithFiles
    {
        public WorkWithFiles()
        {

        }

    }
}
