/*
 * Event object pairing an environment with its new state, raised through
 * Environment.Environment_StateChanged.
 */
namespace LanteTra
    {
    public class Environment_StateChanged : Event
        {
        public readonly Environment environment;
        public readonly Environment_State state;

        public Environment_StateChanged(Environment environment, Environment_State state)
            {
            this.environment = environment;
            this.state = state;
            }
        }
    }
