// A cég beállításainak olvasója (ConfigurationWindow): ugyanaz, mint a ConnectionDescriptor (Név=érték bejegyzések
// a CEGADATOK beállításban, ';' elválasztóval), ahogy a MenuBuilder is olvassa.
global using ConfigReader = ConnectionDescriptor;
