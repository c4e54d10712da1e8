namespace SelveRen.Utils
{
    //Estado de la conexion desde el cliente
    public enum StatusEnum { Disconnected, Connecting, Connected, ErrorConnecting, ConnectingServer, ConnectingPlayer };
}
