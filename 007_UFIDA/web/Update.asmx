<%@ WebService Language="c#" Class="UFIDA.SpusInfoCenter.Update" %>
