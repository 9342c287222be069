using System.Collections.Generic;

namespace Galviren
{
    /// <summary>
    /// Per-client state kept on the server, one state for the client key and one for each
    /// destination group.
    /// </summary>
    public class ClientStateData
    {
        public ClientState ClientKeyState { get; set; }
        public Dictionary<string, ClientState> DestinationGroupsState { get; set; }
        public ClientStateData()
        {
            DestinationGroupsState = new Dictionary<string, ClientState>();
        }

        /// <summary>
        /// Unlike the groups state, this is not created in the constructor and may be null.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> DestinationGroupsStateValues { get; set; }
        // ak je true, znamena ze prvok je vedomy toho, ze sa stratil jeho ulozeny stav na serveri a bolo potrebne sa serveru znova prihlasit
        // tato situacia nastava, ked sa zacne spajat po stratenom spojeni, alebo at sa znova zapne, vtedy si serever nema pozattu ziaden stav
        public bool ReregistrationRequired { get; set; }
    }
}
