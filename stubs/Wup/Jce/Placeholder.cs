namespace Wup.Jce { }
