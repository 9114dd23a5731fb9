/*
 * Interface for reading string cells by row key and column name, reading whole columns or rows,
 * and checking whether a key exists.
 */
using System.Collections.Generic;

public interface IResTable
{
	string[] GetCol(string columnName);
	string Get(string key, string columnName);
	string[] GetRow(string key, params string[] columnName);
	string[] GetRowAll(string key);
	bool GetRowAll(string key, List<string> row, List<string> colNameOfRow);
	bool HasKey(string key);
}
